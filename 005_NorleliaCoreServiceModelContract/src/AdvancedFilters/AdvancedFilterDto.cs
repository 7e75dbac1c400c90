/*
 * Data contract for one advanced filter item, serialized under camel-case JSON keys; the filter
 * configuration travels as one opaque string rather than a structured object.
 */
namespace Norlelia.Core.ServiceModelContract.AdvancedFilters
{
	using System;
	using System.Runtime.Serialization;

	[DataContract]
	public class AdvancedFilterDto
	{

		[DataMember(Name = "caption")]
		public string Caption { get; set; }

		[DataMember(Name = "template")]
		public string Template { get; set; }

		[DataMember(Name = "uId")]
		public Guid UId { get; set; }
		
		[DataMember(Name = "advancedFiltersConfig")]
		public string AdvancedFiltersConfig { get; set; }
	}
}
