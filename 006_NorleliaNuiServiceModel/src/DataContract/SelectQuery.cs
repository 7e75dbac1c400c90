/*
 * Select query contract built on BaseFilterableQuery. It fixes QueryType to Select and adds
 * column, paging, hierarchy, caching and localization options. These are plain settable properties
 * with no validation or cross-checking.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
    using System.Linq;
    using Common;
    using ServiceModel;
    using Norlelia.Common;
    using Norlelia.Nui.ServiceModel.DataContract;

    /// <summary>
    /// Query for sample of columns from data row. Options - ordering, pagination.
    /// </summary>
    public class SelectQuery: BaseFilterableQuery
    {
	    #region Properties: Public

	    /// <summary>
	    /// Getter-only override, so every instance reports Select.
	    /// </summary>
	    public override QueryType QueryType
	    {
		    get { return QueryType.Select; }
	    }

	    public SelectQueryColumns Columns { get; set; }

	    public bool AllColumns
	    {
		    get;
		    set;
	    }

	    public ServerESQCacheParameters ServerESQCacheParameters { get; set; }

	    public bool IsPageable { get; set; }

	    public bool IsDistinct { get; set; }

	    public bool UseLocalization { get; set; }

        public bool UseRecordDeactivation { get; set; }

	    /// <summary>
	    /// The row limit starts at -1 rather than zero, so a caller that never sets RowCount sends
	    /// -1.
	    /// </summary>
	    private int _rowCount = -1;

	    public int RowCount
	    {
		    get { return _rowCount; }
		    set { _rowCount = value; }
	    }

	    public ColumnValues ConditionalValues { get; set; }
        
        public bool IsHierarchical { get; set; }

        public int HierarchicalMaxDepth { get; set; }

        public string HierarchicalColumnName { get; set; }

        public string HierarchicalColumnValue { get; set; }

        public int RowsOffset { get; set; }

        public int ChunkSize { get; set; }

        public bool QueryOptimize { get; set; }

        public bool UseMetrics { get; set; }

		public AdminUnitRoleSources AdminUnitRoleSources { get; set; }

		public QuerySource QuerySource { get; set; }

		public bool IgnoreDisplayValues { get; set; }

		#endregion
    }
}
