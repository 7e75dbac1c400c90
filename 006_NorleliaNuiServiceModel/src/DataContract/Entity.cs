namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	/// <summary>
	/// Represents collection of entities.
	/// </summary>
	[KnownType(typeof(LookupColumnValue))]
	public class EntityCollection : List<Dictionary<string, object>>
	{
	}

	/// <summary>
	/// Represents a lookup column value.
	/// </summary>
	[DataContract]
	public class LookupColumnValue
	{
		/// <summary>
		/// Gets or sets the value of lookup.
		/// </summary>
		[DataMember(Name = "value")]
		public string Value { get; set; }

		/// <summary>
		/// Gets or sets the display value of lookup.
		/// </summary>
		[DataMember(Name = "displayValue")]
		public string DisplayValue { get; set; }

		/// <summary>
		/// Gets or sets the image value of lookup.
		/// </summary>
		[DataMember(Name = "primaryImageValue")]
		public string PrimaryImageValue { get; set; }

	}
}
