/*
 * Holds the settings for a hierarchical select: the primary and parent column names, an optional
 * starting condition, a select type, a depth parameter, and flags for a distinct result, a level
 * column and a common table expression. The object only carries values, and it creates the
 * starting condition on first read.
 */
using Norlelia.Common;

namespace Norlelia.Core.DB {
	public class HierarchicalSelectOptions {

		#region Fields: Private

		private QueryCondition _startingPrimaryColumnCondition;

		/// <summary>
		/// These two defaults stay in place until LevelColumnAlias or CommonTableExpressionName is
		/// assigned.
		/// </summary>
		private string _levelColumnAlias = "Level";

		private string _commonTableExpressionName = "HierarchicalSelect";

		#endregion

		#region Constructors: Public

		public HierarchicalSelectOptions() {
		}

		/// <summary>
		/// The starting condition is deep-copied through QueryCondition's copy constructor only
		/// when the source has one, so a copy of an unused source still reports none.
		/// </summary>
		public HierarchicalSelectOptions(HierarchicalSelectOptions source) {
			PrimaryColumnName = source.PrimaryColumnName;
			ParentColumnName = source.ParentColumnName;
			if (source.HasStartingPrimaryColumnCondition) {
				_startingPrimaryColumnCondition = new QueryCondition(source._startingPrimaryColumnCondition);
			}
			SelectType = source.SelectType;
			MaxDepthParameter = source.MaxDepthParameter;
			IsDistinct = source.IsDistinct;
		}

		#endregion

		#region Properties: Public

		public string RootSourceAlias { get; set; }

		public string PrimaryColumnName { get; set; }

		public string ParentColumnName { get; set; }

		public QueryCondition StartingPrimaryColumnCondition {
			// The first read creates an empty condition, which turns
			// HasStartingPrimaryColumnCondition true, so test that flag when only checking.
			get { return _startingPrimaryColumnCondition ?? (_startingPrimaryColumnCondition = new QueryCondition()); }
		}

		public bool HasStartingPrimaryColumnCondition {
			get { return _startingPrimaryColumnCondition != null;}
		}

		public HierarchicalSelectType SelectType { get; set; }

		public QueryParameter MaxDepthParameter { get; set; }

		public bool IsDistinct { get; set; }

		public bool IncludeLevelColumn { get; set; }

		public string LevelColumnAlias {
			get { return _levelColumnAlias; }
			set { _levelColumnAlias = value; }
		}

		public bool CreateCommonTableExpression { get; set; }

		public string CommonTableExpressionName {
			get { return _commonTableExpressionName; }
			set { _commonTableExpressionName = value; }
		}

		#endregion

	}
}
