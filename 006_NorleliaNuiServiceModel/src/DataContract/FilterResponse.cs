using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Norlelia.Nui.ServiceModel.DataContract
{

	/// <summary>
	/// Response of filters request
	/// </summary>
	[DataContract]
	public class FilterResponse
	{

		/// <summary>
		/// Filter type
		/// </summary>
		[DataMember(Name = "filterType")]
		public FilterType FilterType { get; set; }

		/// <summary>
		/// Filter value data type
		/// </summary>
		[DataMember(Name = "dataValueType")]
		public DataValueType DataValueType { get; set; }

		/// <summary>
		/// Subfilters of filter
		/// </summary>
		[DataMember(Name = "subFilters")]
		public FiltersResponse SubFilters { get; set; }

		/// <summary>
		/// Filter values
		/// </summary>
		[DataMember(Name = "items")]
		public Dictionary<string, FilterResponse> Items { get; set; }

		/// <summary>
		/// Filter key
		/// </summary>
		[DataMember(Name = "key")]
		public string Key { get; set; }

		/// <summary>
		/// Determines whether the filter is aggregative or not
		/// </summary>
		[DataMember(Name = "isAggregative")]
		public bool IsAggregative { get; set; }

		/// <summary>
		/// Caption of the left filter expression
		/// </summary>
		[DataMember(Name = "leftExpressionCaption")]
		public string LeftExpressionCaption { get; set; }

		/// <summary>
		/// Left expression's entity schema for LookupQueryFilter or SchemaQueryFilter
		/// </summary>
		[DataMember(Name = "referenceSchemaName")]
		public string ReferenceSchemaName { get; set; }
	}
}
