/*
 * Data contract for one node of a serialized filter tree, with camel-case member names. A node
 * holds nested filters through SubFilters, which uses the subclass type, and keyed child filters
 * through Items, which uses this type. Trees of any depth therefore serialize recursively.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[DataContract]
	public class FilterResponce
	{
		#region Properties: Public

		[DataMember(Name = "filterType")]
		public FilterType FilterType {
			get;
			set;
		}

		[DataMember(Name = "dataValueType")]
		public DataValueType DataValueType {
			get;
			set;
		}

		[DataMember(Name = "subFilters")]
		public FiltersResponce SubFilters {
			get;
			set;
		}

		[DataMember(Name = "items")]
		public Dictionary<string, FilterResponce> Items {
			get;
			set;
		}

		[DataMember(Name = "key")]
		public string Key {
			get;
			set;
		}

		[DataMember(Name = "isAggregative")]
		public bool IsAggregative {
			get;
			set;
		}

		[DataMember(Name = "leftExpressionCaption")]
		public string LeftExpressionCaption {
			get;
			set;
		}

		[DataMember(Name = "referenceSchemaName")]
		public string ReferenceSchemaName {
			get;
			set;
		}

		#endregion
	}
}
