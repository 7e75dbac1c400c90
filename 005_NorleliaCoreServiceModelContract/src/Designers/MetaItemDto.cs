namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Представляет данные объекта метамодели: уникальный идентификатор и имя.
	/// </summary>
	[DataContract]
	public class MetaItemDto
	{

		#region Properties: Public

		/// <summary>
		/// Уникальный идентификатор объекта метамодели.
		/// </summary>
		[DataMember(Name = "uId")]
		public Guid UId {get; set;}

		/// <summary>
		/// Имя объекта метамодели.
		/// </summary>
		[DataMember(Name = "name")]
		public string Name {get; set;}

		/// <summary>
		/// With EmitDefaultValue false, a default Guid is left out of the output, so an item
		/// without a parent has no parentSchemaUId member.
		/// </summary>
		[DataMember(Name = "parentSchemaUId", EmitDefaultValue = false)]
		public Guid ParentSchemaUId { get; set; }

		#endregion
	}
}
