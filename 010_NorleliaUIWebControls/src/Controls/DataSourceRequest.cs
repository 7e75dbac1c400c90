namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using Norlelia.Core.DB;

	#endregion

	#region Class: DataSourceRequest

	/// <summary>
	/// A request of the client object of a data source: which rows to load, save or remove, with
	/// the filters, column values and paging values it sends.
	/// </summary>
	public class DataSourceRequest
	{
		#region Fields: Private

		private DataSourceFilterCollection _filters;
		private Dictionary<string, object> _values;
		private Dictionary<string, object> _expandedRowValues;
		private Dictionary<string, Dictionary<string, object>> _columns;

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets the identifier the client gave the request; the response names it.
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// Gets or sets the primary column value of the row the request is about.
		/// </summary>
		public Guid PrimaryColumnValue { get; set; }

		/// <summary>
		/// Gets or sets the parent value from which hierarchical rows are loaded.
		/// </summary>
		public Guid HierarchicalColumnValue { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the client already holds rows, so that a page
		/// of further rows is loaded.
		/// </summary>
		public bool AlreadyContainsRows { get; set; }

		public PageableSelectDirection PageableDirection { get; set; }

		/// <summary>
		/// Gets or sets the identifier of the structure the request is for.
		/// </summary>
		public string StructureContextId { get; set; }

		/// <summary>
		/// Gets or sets the display column name of the column a summary is loaded for.
		/// </summary>
		public string SummaryColumnName { get; set; }

		/// <summary>
		/// Gets the filters the request adds to the filters of the structure.
		/// </summary>
		public DataSourceFilterCollection Filters {
			get {
				return _filters ?? (_filters = new DataSourceFilterCollection());
			}
			set {
				_filters = value;
			}
		}

		/// <summary>
		/// Gets the column values of the request (the changed values of a row, or the values of
		/// the last row for paging) by column name.
		/// </summary>
		public Dictionary<string, object> Values {
			get {
				return _values ?? (_values = new Dictionary<string, object>());
			}
			set {
				_values = value;
			}
		}

		/// <summary>
		/// Gets the column values of the row that is expanded in a hierarchy.
		/// </summary>
		public Dictionary<string, object> ExpandedRowValues {
			get {
				return _expandedRowValues ?? (_expandedRowValues = new Dictionary<string, object>());
			}
			set {
				_expandedRowValues = value;
			}
		}

		/// <summary>
		/// Gets the columns the request names, with their settings by setting name.
		/// </summary>
		public Dictionary<string, Dictionary<string, object>> Columns {
			get {
				return _columns ?? (_columns = new Dictionary<string, Dictionary<string, object>>());
			}
			set {
				_columns = value;
			}
		}

		#endregion
	}

	#endregion
}
