namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	#region Class WorkspaceLocalizableItemDetails

	/// <summary>
	/// Represents configuration details for localizable item.
	/// </summary>
	[DataContract]
	public class WorkspaceLocalizableItemDetails : WorkspaceItemDetails
	{

		#region Properties: Public

		/// <summary>
		/// Gets or sets an identifier of language.
		/// </summary>
		[DataMember(Name = "sysCultureId", EmitDefaultValue = false)]
		public Guid SysCultureId { get; set; }

		/// <summary>
		/// Gets or sets an language.
		/// </summary>
		[DataMember(Name = "languageId", EmitDefaultValue = false)]
		public Guid LanguageId { get; set; }

		/// <summary>
		/// Gets or sets a name of SysCulture.
		/// </summary>
		[DataMember(Name = "sysCultureName", EmitDefaultValue = false)]
		public string SysCultureName { get; set; }

		/// <summary>
		/// Gets or sets a short name of Language.
		/// </summary>
		[DataMember(Name = "languageName", EmitDefaultValue = false)]
		public string LanguageName { get; set; }

		/// <summary>
		/// Gets or sets an ID of the package.
		/// </summary>
		[DataMember(Name = "sysPackageId", EmitDefaultValue = false)]
		public Guid SysPackageId { get; set; }

		#endregion
	}

	#endregion
}
