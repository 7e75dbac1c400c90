namespace Norlelia.Core.ServiceModelContract.Designers
{
	using Norlelia.Core.ServiceModelContract.Designers;

	using System.Collections.Generic;
	using System.Runtime.Serialization;

	/// <summary>
	/// Локализируемая строка схемы.
	/// </summary>
	[DataContract]
	public class SchemaLocalizableStringDto: MetaItemDto
	{
		#region Properties: Public

		/// <summary>
		/// Значения в разных культурах.
		/// </summary>
		[DataMember(Name = "values")]
		public List<LocalizableStringDto> Values {get; set;}

		#endregion
	}

	/// <summary>
	/// Локализованное значение элемента схемы.
	/// </summary>
	[DataContract]
	public class LocalizableStringDto
	{
		#region Properties: Public

		/// <summary>
		/// Локаль значения.
		/// </summary>
		[DataMember(Name = "cultureName")]
		public string CultureName {get; set;}

		/// <summary>
		/// Значение.
		/// </summary>
		[DataMember(Name = "value")]
		public string Value {get; set;}

		#endregion
	}

	/// <summary>
	/// Collects the localizable strings of one schema.
	/// </summary>
	[DataContract]
	public class SchemaLocalizationDto
	{
		#region Properties: Public

		[DataMember(Name = "schemaName")]
		public string SchemaName {get; set;}

		/// <summary>
		/// One entry per string, each holding its values in several cultures; null when the client
		/// sends none.
		/// </summary>
		[DataMember(Name = "lczList")]
		public List<SchemaLocalizableStringDto> LczList {get; set;}

		#endregion
	}
}
