// Stand-in for DevExpress.XtraGrid (DevExpress WinForms grid): GridControl over the WinForms DataGridView,
// GridView, GridColumn, their option objects and DevExpress.Data.ColumnSortOrder, with the members the tools call.
namespace DevExpress.XtraGrid
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;
	using DevExpress.XtraGrid.Views.Base;
	using DevExpress.XtraGrid.Views.Grid;

	/// <summary>
	/// How a grid column sorts its values.
	/// </summary>
	public enum ColumnSortMode
	{
		Default,
		Value,
		DisplayText,
		Custom
	}

	/// <summary>
	/// The views of a grid control.
	/// </summary>
	public class ViewRepositoryCollection : List<BaseView>
	{
		public new void AddRange(IEnumerable<BaseView> views) {
			base.AddRange(views);
		}
	}

	/// <summary>
	/// A grid showing a list's rows through its main view's columns.
	/// </summary>
	public class GridControl : DataGridView, ISupportInitialize
	{
		private BaseView _mainView;
		private object _dataSource;
		private readonly ViewRepositoryCollection _viewCollection = new ViewRepositoryCollection();

		public GridControl() {
			AutoGenerateColumns = false;
			ReadOnly = true;
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			RowHeadersVisible = false;
			SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			MultiSelect = false;
		}

		public BaseView MainView {
			get { return _mainView; }
			set {
				_mainView = value;
				if (_mainView != null) {
					_mainView.GridControl = this;
				}
				RebuildColumns();
			}
		}

		public ViewRepositoryCollection ViewCollection {
			get { return _viewCollection; }
		}

		public new object DataSource {
			get { return _dataSource; }
			set {
				_dataSource = value;
				base.DataSource = null;
				RebuildColumns();
				base.DataSource = value;
			}
		}

		/// <summary>
		/// The rows of the data source as a list, or null.
		/// </summary>
		internal IList DataList {
			get {
				var list = _dataSource as IList;
				if (list != null) {
					return list;
				}
				var listSource = _dataSource as IListSource;
				return listSource == null ? null : listSource.GetList();
			}
		}

		internal void RebuildColumns() {
			Columns.Clear();
			var gridView = _mainView as GridView;
			if (gridView == null) {
				return;
			}
			var visibleColumns = new List<DevExpress.XtraGrid.Columns.GridColumn>();
			foreach (DevExpress.XtraGrid.Columns.GridColumn column in gridView.Columns) {
				if (column.Visible) {
					visibleColumns.Add(column);
				}
			}
			visibleColumns.Sort((a, b) => a.VisibleIndex.CompareTo(b.VisibleIndex));
			foreach (DevExpress.XtraGrid.Columns.GridColumn column in visibleColumns) {
				Columns.Add(new DataGridViewTextBoxColumn {
					Name = column.Name ?? column.FieldName,
					DataPropertyName = column.FieldName,
					HeaderText = column.Caption,
					Width = column.Width > 0 ? column.Width : 100,
					ReadOnly = true
				});
			}
		}

		public void BeginInit() {
		}

		public void EndInit() {
			RebuildColumns();
		}
	}
}

namespace DevExpress.XtraGrid.Views.Base
{
	using System;
	using System.ComponentModel;

	/// <summary>
	/// A view of a grid control.
	/// </summary>
	public abstract class BaseView : Component, ISupportInitialize
	{
		private GridControl _gridControl;

		public string Name { get; set; }

		public GridControl GridControl {
			get { return _gridControl; }
			set {
				if (_gridControl == value) {
					return;
				}
				if (_gridControl != null) {
					_gridControl.DoubleClick -= GridControlDoubleClick;
				}
				_gridControl = value;
				if (_gridControl != null) {
					_gridControl.DoubleClick += GridControlDoubleClick;
				}
			}
		}

		public event EventHandler DoubleClick;

		private void GridControlDoubleClick(object sender, EventArgs e) {
			if (DoubleClick != null) {
				DoubleClick(this, e);
			}
		}

		public void BeginInit() {
		}

		public void EndInit() {
		}
	}
}

namespace DevExpress.XtraGrid.Views.Grid
{
	using System.Collections.Generic;
	using System.Windows.Forms;
	using DevExpress.Utils;
	using DevExpress.XtraGrid.Columns;
	using DevExpress.XtraGrid.Views.Base;

	public class GridOptionsBehavior
	{
		public bool Editable { get; set; }
		public bool ReadOnly { get; set; }
		public bool FocusLeaveOnTab { get; set; }
		public DefaultBoolean AllowAddRows { get; set; }
		public DefaultBoolean AllowDeleteRows { get; set; }
	}

	public class GridOptionsCustomization
	{
		public bool AllowFilter { get; set; }
		public bool AllowGroup { get; set; }
	}

	public class GridOptionsNavigation
	{
		public bool UseTabKey { get; set; }
	}

	public class GridOptionsSelection
	{
		private readonly GridView _view;

		internal GridOptionsSelection(GridView view) {
			_view = view;
		}

		public bool EnableAppearanceFocusedCell { get; set; }
		public bool UseIndicatorForSelection { get; set; }

		/// <summary>
		/// Lets several rows be selected at once.
		/// </summary>
		public bool MultiSelect {
			get { return _view.GridControl != null && _view.GridControl.MultiSelect; }
			set {
				if (_view.GridControl != null) {
					_view.GridControl.MultiSelect = value;
				}
			}
		}
	}

	public class GridOptionsView
	{
		public bool ShowGroupPanel { get; set; }
		public bool ShowIndicator { get; set; }
		public bool RowAutoHeight { get; set; }
		public bool ShowAutoFilterRow { get; set; }
	}

	public class GridOptionsMenu
	{
		public bool EnableColumnMenu { get; set; }
		public bool EnableFooterMenu { get; set; }
		public bool EnableGroupPanelMenu { get; set; }
		public bool ShowDateTimeGroupIntervalItems { get; set; }
		public bool ShowGroupSortSummaryItems { get; set; }
	}

	/// <summary>
	/// The grid view's sort columns.
	/// </summary>
	public class GridColumnSortInfoCollection : List<GridColumnSortInfo>
	{
		public new void AddRange(IEnumerable<GridColumnSortInfo> items) {
			base.AddRange(items);
		}
	}

	/// <summary>
	/// The columns of a grid view.
	/// </summary>
	public class GridColumnCollection : List<GridColumn>
	{
		private readonly GridView _view;

		internal GridColumnCollection(GridView view) {
			_view = view;
		}

		public new void AddRange(IEnumerable<GridColumn> columns) {
			base.AddRange(columns);
			if (_view.GridControl != null) {
				_view.GridControl.RebuildColumns();
			}
		}
	}

	/// <summary>
	/// A table view of a grid: rows are the data source's items, row handles their indexes.
	/// </summary>
	public class GridView : BaseView
	{
		private readonly GridColumnCollection _columns;
		private readonly GridColumnSortInfoCollection _sortInfo = new GridColumnSortInfoCollection();

		public GridView() {
			_columns = new GridColumnCollection(this);
			OptionsBehavior = new GridOptionsBehavior();
			OptionsCustomization = new GridOptionsCustomization();
			OptionsNavigation = new GridOptionsNavigation();
			OptionsSelection = new GridOptionsSelection(this);
			OptionsView = new GridOptionsView();
			OptionsMenu = new GridOptionsMenu();
		}

		public GridColumnCollection Columns {
			get { return _columns; }
		}

		public GridColumnSortInfoCollection SortInfo {
			get { return _sortInfo; }
		}

		public GridOptionsBehavior OptionsBehavior { get; private set; }
		public GridOptionsCustomization OptionsCustomization { get; private set; }
		public GridOptionsNavigation OptionsNavigation { get; private set; }
		public GridOptionsSelection OptionsSelection { get; private set; }
		public GridOptionsView OptionsView { get; private set; }
		public GridOptionsMenu OptionsMenu { get; private set; }

		/// <summary>
		/// The focused row's handle, or -1 when no row is focused.
		/// </summary>
		public int FocusedRowHandle {
			get {
				if (GridControl == null || GridControl.CurrentRow == null) {
					return -1;
				}
				return GridControl.CurrentRow.Index;
			}
			set {
				if (GridControl == null || value < 0 || value >= GridControl.Rows.Count
						|| GridControl.Columns.Count == 0) {
					return;
				}
				GridControl.CurrentCell = GridControl.Rows[value].Cells[0];
			}
		}

		/// <summary>
		/// The data source's item at the row handle, or null past the last row.
		/// </summary>
		public object GetRow(int rowHandle) {
			if (GridControl == null) {
				return null;
			}
			System.Collections.IList list = GridControl.DataList;
			if (list == null || rowHandle < 0 || rowHandle >= list.Count) {
				return null;
			}
			if (rowHandle < GridControl.Rows.Count && GridControl.Rows[rowHandle].DataBoundItem != null) {
				return GridControl.Rows[rowHandle].DataBoundItem;
			}
			return list[rowHandle];
		}

		/// <summary>
		/// The index in the data source of the item at the row handle, or -1 when there is no such row.
		/// </summary>
		public int GetDataSourceRowIndex(int rowHandle) {
			object row = GetRow(rowHandle);
			return row == null ? -1 : GridControl.DataList.IndexOf(row);
		}

		/// <summary>
		/// Handles of the selected rows; without a selection, the focused row.
		/// </summary>
		public int[] GetSelectedRows() {
			if (GridControl == null) {
				return new int[0];
			}
			var handles = new List<int>();
			foreach (DataGridViewRow row in GridControl.SelectedRows) {
				handles.Add(row.Index);
			}
			if (handles.Count == 0 && GridControl.CurrentRow != null) {
				handles.Add(GridControl.CurrentRow.Index);
			}
			handles.Sort();
			return handles.ToArray();
		}

		public void SelectRow(int rowHandle) {
			if (GridControl == null || rowHandle < 0 || rowHandle >= GridControl.Rows.Count) {
				return;
			}
			FocusedRowHandle = rowHandle;
			GridControl.Rows[rowHandle].Selected = true;
		}

		/// <summary>
		/// Rereads the data source, so rows added to or removed from a plain list show.
		/// </summary>
		public void RefreshData() {
			if (GridControl == null) {
				return;
			}
			object dataSource = GridControl.DataSource;
			GridControl.DataSource = dataSource;
		}
	}
}

namespace DevExpress.XtraGrid.Columns
{
	using DevExpress.Data;

	public class OptionsColumn
	{
		public bool ReadOnly { get; set; }
		public bool AllowEdit { get; set; }
	}

	/// <summary>
	/// A grid column showing one field of the rows.
	/// </summary>
	public class GridColumn
	{
		public GridColumn() {
			OptionsColumn = new OptionsColumn();
			VisibleIndex = -1;
		}

		public string Caption { get; set; }
		public string FieldName { get; set; }
		public string Name { get; set; }
		public bool Visible { get; set; }
		public int VisibleIndex { get; set; }
		public int Width { get; set; }
		public ColumnSortMode SortMode { get; set; }
		public OptionsColumn OptionsColumn { get; private set; }
	}

	/// <summary>
	/// A column and the order the view sorts it in.
	/// </summary>
	public class GridColumnSortInfo
	{
		public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder) {
			Column = column;
			SortOrder = sortOrder;
		}

		public GridColumn Column { get; private set; }
		public ColumnSortOrder SortOrder { get; private set; }
	}
}

namespace DevExpress.Data
{
	/// <summary>
	/// A column's sort order.
	/// </summary>
	public enum ColumnSortOrder
	{
		None,
		Ascending,
		Descending
	}
}
