#region

using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Norlelia.Common;

#endregion

namespace Norlelia.Tools.Common
{
	public partial class SchemaLookupControl
	{

		#region Methods: Protected

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Methods: Private

		private void InitializeComponent() { 
			GridControl = new DevExpress.XtraGrid.GridControl();
			GridView = new DevExpress.XtraGrid.Views.Grid.GridView();
			CaptionGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			NameGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			UIdGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			((System.ComponentModel.ISupportInitialize)(GridControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(GridView)).BeginInit();
			SuspendLayout();
			
			// GridControl
			GridControl.Dock = System.Windows.Forms.DockStyle.Fill;
			GridControl.Location = new System.Drawing.Point(0, 0);
			GridControl.MainView = GridView;
			GridControl.Name = "GridControl";
			GridControl.Size = new System.Drawing.Size(440, 536);
			GridControl.TabIndex = 1;
			GridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            GridView});
			
			// GridView
			GridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
				CaptionGridColumn,
				NameGridColumn,
				UIdGridColumn});
			GridView.GridControl = GridControl;
			GridView.Name = "GridView";
			GridView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
			GridView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
			GridView.OptionsBehavior.Editable = false;
			GridView.OptionsBehavior.FocusLeaveOnTab = true;
			GridView.OptionsBehavior.ReadOnly = true;
			GridView.OptionsCustomization.AllowGroup = false;
			GridView.OptionsMenu.EnableColumnMenu = false;
			GridView.OptionsMenu.EnableFooterMenu = false;
			GridView.OptionsMenu.EnableGroupPanelMenu = false;
			GridView.OptionsMenu.ShowDateTimeGroupIntervalItems = false;
			GridView.OptionsMenu.ShowGroupSortSummaryItems = false;
			GridView.OptionsNavigation.UseTabKey = false;
			GridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			GridView.OptionsView.RowAutoHeight = true;
			GridView.OptionsView.ShowAutoFilterRow = true;
			GridView.OptionsView.ShowGroupPanel = false;
			GridView.OptionsView.ShowIndicator = false;
			GridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(CaptionGridColumn, DevExpress.Data.ColumnSortOrder.Ascending)});
			
			// CaptionGridColumn
			CaptionGridColumn.Caption = "CaptionGridColumn";
			CaptionGridColumn.FieldName = "Caption";
			CaptionGridColumn.Name = "CaptionGridColumn";
			CaptionGridColumn.OptionsColumn.ReadOnly = true;
			CaptionGridColumn.SortMode = DevExpress.XtraGrid.ColumnSortMode.DisplayText;
			CaptionGridColumn.Visible = true;
			CaptionGridColumn.VisibleIndex = 0;
			
			// NameGridColumn
			NameGridColumn.Caption = "NameGridColumn";
			NameGridColumn.FieldName = "Name";
			NameGridColumn.Name = "NameGridColumn";
			NameGridColumn.OptionsColumn.ReadOnly = true;
			NameGridColumn.Visible = true;
			NameGridColumn.VisibleIndex = 1;
			
			// UIdGridColumn
			UIdGridColumn.Caption = "UIdGridColumn";
			UIdGridColumn.FieldName = "UId";
			UIdGridColumn.Name = "UIdGridColumn";
			
			// SchemaLookupControl
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(GridControl);
			Name = "SchemaLookupControl";
			Size = new System.Drawing.Size(440, 536);
			((System.ComponentModel.ISupportInitialize)(GridControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(GridView)).EndInit();
			ResumeLayout(false);
		}

		#endregion

		#region Fields: Private

		private System.ComponentModel.IContainer components;

		#endregion

		#region Controls

		public DevExpress.XtraGrid.GridControl GridControl;

		public DevExpress.XtraGrid.Views.Grid.GridView GridView;

		public DevExpress.XtraGrid.Columns.GridColumn CaptionGridColumn;

		public DevExpress.XtraGrid.Columns.GridColumn NameGridColumn;

		public DevExpress.XtraGrid.Columns.GridColumn UIdGridColumn;

		#endregion

	}
}
