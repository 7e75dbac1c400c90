/*
 * Base query contracts: BaseQuery holds the query id, kind, column values and root schema name;
 * BaseFilterableQuery adds filters and an abstract QueryType that each subclass fixes to one
 * value.
 */
namespace Norlelia.Nui.ServiceModel.DataContract {
	using System;
	using System.Runtime.Serialization;
	using Norlelia.Nui.ServiceModel.DataContract.JsonConverters;
	using Newtonsoft.Json;

	#region BaseQuery
	public class BaseQuery : IQueryProcessExecutionData {

		[DataMember(Name = "queryId")]
		public string QueryId { get; set; }
		public Common.QueryKind QueryKind { get; set; }
		public ColumnValues ColumnValues { get; set; }
		public string RootSchemaName { get; set; }

		/// <summary>
		/// Excluded from data contract serialization and flagged as obsolete at compile time.
		/// </summary>
		[IgnoreDataMember]
		[Obsolete]
		public QueryOperationType OperationType { get; set; }

        public bool IncludeProcessExecutionData { get; set; }
	}
	#endregion

	#region BaseFilterableQuery

	/// <summary>
	/// DeleteQuery and UpdateQuery derive from this; InsertQuery derives from BaseQuery directly
	/// and so has no Filters.
	/// </summary>
	public abstract class BaseFilterableQuery : BaseQuery {
		public Filters Filters { get; set; }

		public abstract QueryType QueryType { get; }
	}

	#endregion
}
