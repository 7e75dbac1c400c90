/*
 * Dialog for building a report data set: entity schemas of a package are listed in a grid on the
 * left, and chosen schemas become root nodes of a tree on the right, whose checked nodes describe
 * the data set. The tree's behaviour (child loading, checking, restoring, generating the DataSet)
 * is delegated to a TreeListHelper, chosen from the creator marker stored in an existing schema.
 * Callers use the public constructor, then InitilizeTree, then show the form and read DataSource
 * after OK.
 */
namespace Norlelia.Tools.Common {
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;
	using System.Xml;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using DevExpress.Utils;
	using DevExpress.XtraEditors;
	using DevExpress.XtraTreeList;
	using DevExpress.XtraTreeList.Nodes;
	using DevExpress.XtraTreeList.Columns;
	using DevExpress.XtraTreeList.Data;
	using DevExpress.XtraGrid.Views.Base;
	using Norlelia.Common;
	using Norlelia.Core.ServiceModelContract;

	public class ReportDataSetEditForm : BaseForm {

		#region Constructors: Internal

		/// <summary>
		/// Builds only the controls; no schema manager or tree helper is created, so TreeListHelper
		/// and EntitySchemaDataItemManager stay null.
		/// </summary>
		internal ReportDataSetEditForm() {
			InitializeComponent();
		}
		
		#endregion
		
		#region Constructors: Public

		public ReportDataSetEditForm(IServiceModelConnection serviceModuleConnection) : base(serviceModuleConnection) {
			InitializeComponent();
			// Multi-select lets the add button move several schemas at once, while the
			// double-click handler acts only when exactly one row is selected.
			SchemaLookupControl.GridView.OptionsSelection.MultiSelect = true;
			SchemaLookupControl.GridControl.DoubleClick += GridControl_DoubleClick;
			_entitySchemaDataItemManager = new EntitySchemaDataItemManager(ServiceModelConnection);
			// The meta-path helper is the default, used for new data sets and for schemas without
			// a recognised creator marker.
			_treeListHelper = new MetaPathBasedTreeListHelper(TreeList, ImageCollection, EntitySchemaDataItemManager);
		}

		#endregion
		
		#region Properties: Public

		public TreeListHelper TreeListHelper {
			get {
				return _treeListHelper;
			}
		}

		public DataSet DataSource {
			get {
				// Generated on first read and cached, so later reads return the same instance even
				// if the tree is edited afterwards.
				return _dataSource ?? (_dataSource = TreeListHelper.GenerateDataSet());
			}
		}
		
		public EntitySchemaDataItemManager EntitySchemaDataItemManager {
			get {
				return _entitySchemaDataItemManager;
			}
		}
		
		#endregion
		
		#region Methods: Private
		
		/// <summary>
		/// Returns false when the "DataSetCreator" extended property is missing or its text does
		/// not parse as a DataSetCreator member.
		/// </summary>
		private bool DataSetCreatedByRelationBasedGenerator(DataSet dataSet) {
			if (!dataSet.ExtendedProperties.ContainsKey("DataSetCreator")) {
				return false;
			}
			DataSetCreator dataSetCreator;
			return Enum.TryParse(dataSet.ExtendedProperties["DataSetCreator"].ToString(), out dataSetCreator) 
					&& dataSetCreator == DataSetCreator.RelationBasedgenerator;
		}
		
		private bool DataSetCreatedByMetaPathBasedGenerator(DataSet dataSet) {
			if (!dataSet.ExtendedProperties.ContainsKey("DataSetCreator")) {
				return false;
			}
			DataSetCreator dataSetCreator;
			return Enum.TryParse(dataSet.ExtendedProperties["DataSetCreator"].ToString(), out dataSetCreator) 
					&& dataSetCreator == DataSetCreator.MetaPathBasedGenerator;
		}
		
		/// <summary>
		/// Returns an empty DataSet for a null or empty schema and null after any read error, which
		/// is reported to the user. DTD processing is prohibited and no resolver is set, so no
		/// external entities are loaded.
		/// </summary>
		private DataSet LoadDataSet(string dataSetSchema) {
			try {
				var dataSet = new DataSet();
				if (!string.IsNullOrEmpty(dataSetSchema)) {
					byte[] byteArray = System.Text.Encoding.Unicode.GetBytes(dataSetSchema);
					using (var memoryStream = new MemoryStream(byteArray))
					using (XmlReader xmlReader = XmlReader.Create(memoryStream, new XmlReaderSettings {
								DtdProcessing = DtdProcessing.Prohibit,
								XmlResolver = null
							})) {
						dataSet.ReadXmlSchema(xmlReader);
					}
				}
				return dataSet;
			} catch (Exception ex) {
				MessageBox.Show(new LocalizableString("Norlelia.Tools.Common", 
						"ReportDataSetEditForm.Exception.CanNotRestoreTreeFromDataSet") + ": \n" +
						ex.Message, new LocalizableString("Norlelia.Tools.Common", "ErrorMessage.Caption"));
			}
			return null;
		}

	  	private void LoadEntitySchemas(Guid packageUId) {
	  		var dataItems = new List<DataItem>();
			// Fetches schemas from the "EntitySchemaManager" for the given package and rebinds the
			// grid, replacing any earlier list.
			Collection<DataItem> schemas = Waiting.DoAction(this, () => ServiceModelConnection.UserService.GetSchemas(
					"EntitySchemaManager", packageUId));
			dataItems.AddRange(schemas);
			SchemaLookupControl.GridControl.DataSource = dataItems;
		}

		#endregion
		
		#region Events
		
		private void SelectDataSource_Load(object sender, EventArgs e) {
			LocalizeForm();
		}

		private void ReportDataSetEditForm_Shown(object sender, EventArgs e) {
			SchemaLookupControl.Focus();
		}

		private void TreeList_BeforeExpand(object sender, BeforeExpandEventArgs e) {
			// Children are added only on the first expansion; a node that already has children is
			// not reloaded.
			if (e.Node.Nodes.Count == 0) {
				TreeListHelper.AddSubNodes(e.Node);
			}
		}

		private void TreeList_BeforeCheckNode(object sender, CheckNodeEventArgs e) {
			TreeListHelper.CheckNode(e.Node, e.State);
		}

		private void TreeList_SelectionChanged(object sender, EventArgs e) {
			// The remove button is enabled only when every selected node is a root (schema) node;
			// a single child node disables it. With an empty selection the loop does not run and
			// the button keeps its previous state.
			foreach (TreeListNode row in TreeList.Selection) {
				if (row.ParentNode != null) {
					RemoveSelectedSchemaButton.Enabled = false;
					return;
				}
				RemoveSelectedSchemaButton.Enabled = true;
			}
		}

		private void GridControl_DoubleClick(object sender, EventArgs e) {
			int[] selectedRowHandles = SchemaLookupControl.GridView.GetSelectedRows();
			if (selectedRowHandles != null && selectedRowHandles.Length == 1) {
				var dataItem = (DataItem) SchemaLookupControl.GridView.GetRow(selectedRowHandles[0]);
				TreeListHelper.AddTreeListRootNode(dataItem);
			}
		}

		private void AddSelectedSchemaButton_Click(object sender, EventArgs e) {
			var selectedRowHandles = SchemaLookupControl.GridView.GetSelectedRows();
			if (selectedRowHandles != null && selectedRowHandles.Length > 0) {
				foreach (var selectedRowHandle in selectedRowHandles) {
					var dataItem = (DataItem)SchemaLookupControl.GridView.GetRow(selectedRowHandle);
					TreeListHelper.AddTreeListRootNode(dataItem);
				}
			}
		}

		private void RemoveSelectedSchemaButton_Click(object sender, EventArgs e) {
			TreeList.DeleteSelectedNodes();
		}

		private void OKButton_Click(object sender, EventArgs e) {
			// Setting DialogResult closes the modal form; Cancel closes through the DialogResult
			// assigned to its button in the designer.
			DialogResult = DialogResult.OK;
		}
		
		#endregion
		
		#region Methods: Protected
		
		protected override void LocalizeForm() {
			// Resource keys follow "ReportDataSetEditForm.<name>.Caption", so "Caption" becomes
			// "ReportDataSetEditForm.Caption.Caption".
			Func<string, string> localize = resource =>
					new LocalizableString("Norlelia.Tools.Common", "ReportDataSetEditForm." + resource + ".Caption").ToString();
			Text = localize("Caption");
			CaptionTreeListColumn.Caption = localize("CaptionTreeListColumn");
			NameTreeListColumn.Caption = localize("NameTreeListColumn");
			UIdTreeListColumn.Caption = localize("UIdTreeListColumn");
			GridControlTabPage.Text = localize("GridControlTabPage");
			TreeListTabPage.Text = localize("TreeListTabPage");
			SchemaLookupControl.Localize();
			OKButton.Text = new LocalizableString("Norlelia.Tools.Common", "OkButton.Caption").ToString();
			CancelSelectButton.Text = new LocalizableString("Norlelia.Tools.Common", "CancelSelectButton.Caption").ToString();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		#endregion
		
		#region Methods: Public

		/// <summary>
		/// An empty schema only loads the grid and returns true. Otherwise the creator marker picks
		/// the helper: "MetaPathBasedGenerator" gives the meta-path helper and
		/// "RelationBasedgenerator" the relation helper. Any other value asks the user; OK restores
		/// with the helper already held, Cancel returns false. A schema that cannot be parsed also
		/// returns false.
		/// </summary>
		public bool InitilizeTree(string dataSetSchema, Guid packageUId) {
			if (string.IsNullOrEmpty(dataSetSchema)) {
				LoadEntitySchemas(packageUId);
				return true;
			}
			DataSet dataSet = LoadDataSet(dataSetSchema);
			if (dataSet == null) {
				return false;
			}
			if (DataSetCreatedByMetaPathBasedGenerator(dataSet)) {
				_treeListHelper = new MetaPathBasedTreeListHelper(TreeList, ImageCollection, EntitySchemaDataItemManager);
			} else if (DataSetCreatedByRelationBasedGenerator(dataSet)) {
				_treeListHelper = new RelationBasedTreeListHelper(TreeList, ImageCollection, EntitySchemaDataItemManager);
			} else {
				if (MessageBox.Show(new LocalizableString("Norlelia.Tools.Common", 
							"ReportDataSetEditForm.DataSetCreatedInExternalEditor"), new LocalizableString("Norlelia.Tools.Common", 
							"InformationMessage.Caption"), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK) {
					LoadEntitySchemas(packageUId);
					TreeListHelper.ResoreTree(dataSet);
					return true;
				}
				return false;
			}
			LoadEntitySchemas(packageUId);
			TreeListHelper.ResoreTree(dataSet);
			return true;
		}
		
		#endregion

		#region Designer

		/// <summary>
		/// The layout has three columns (50%, 26 px, 50%) and seven rows. The grid and tree tabs
		/// span rows 0 to 5 on either side, the add and remove buttons sit in rows 2 and 3 of the
		/// middle column, and OK/Cancel sit in the bottom-right cell.
		/// </summary>
		private void InitializeComponent() {
			var resources = new ComponentResourceManager(typeof(ReportDataSetEditForm));
			tableLayoutPanel1 = new TableLayoutPanel();
			panel1 = new Panel();
			CancelSelectButton = new SimpleButton();
			OKButton = new SimpleButton();
			AddSelectedSchemaButton = new SimpleButton();
			RemoveSelectedSchemaButton = new SimpleButton();
			tabControl1 = new TabControl();
			TreeListTabPage = new TabPage();
			TreeList = new TreeList();
			CaptionTreeListColumn = new TreeListColumn();
			NameTreeListColumn = new TreeListColumn();
			UIdTreeListColumn = new TreeListColumn();
			tabControl2 = new TabControl();
			GridControlTabPage = new TabPage();
			SchemaLookupControl = new SchemaLookupControl();
			((ISupportInitialize)ImageCollection).BeginInit();
			tableLayoutPanel1.SuspendLayout();
			panel1.SuspendLayout();
			tabControl1.SuspendLayout();
			TreeListTabPage.SuspendLayout();
			((ISupportInitialize)TreeList).BeginInit();
			tabControl2.SuspendLayout();
			GridControlTabPage.SuspendLayout();
			SuspendLayout();
			// ImageCollection
			ImageCollection.ImageStream = (ImageCollectionStreamer)resources.GetObject("ImageCollection.ImageStream");
			ImageCollection.Images.SetKeyName(0, "solutionexplorermodule-entityschemamanager.png");
			ImageCollection.Images.SetKeyName(1, "entityschemadesigner-textcolumn.png");
			ImageCollection.Images.SetKeyName(2, "entityschemadesigner-lookupcolumn.png");
			ImageCollection.Images.SetKeyName(3, "entityschemadesigner-datecolumn.png");
			ImageCollection.Images.SetKeyName(4, "entityschemadesigner-guidcolumn.png");
			ImageCollection.Images.SetKeyName(5, "entityschemadesigner-integercolumn.png");
			ImageCollection.Images.SetKeyName(6, "entityschemadesigner-booleancolumn.png");
			ImageCollection.Images.SetKeyName(7, "entityschemadesigner-colorcolumn.png");
			ImageCollection.Images.SetKeyName(8, "entityschemadesigner-binarycolumn.png");
			// defaultLookAndFeel1
			defaultLookAndFeel1.LookAndFeel.SkinName = "Blue";
			// tableLayoutPanel1
			tableLayoutPanel1.ColumnCount = 3;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 26F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			tableLayoutPanel1.Controls.Add(panel1, 2, 6);
			tableLayoutPanel1.Controls.Add(AddSelectedSchemaButton, 1, 2);
			tableLayoutPanel1.Controls.Add(RemoveSelectedSchemaButton, 1, 3);
			tableLayoutPanel1.Controls.Add(tabControl1, 2, 0);
			tableLayoutPanel1.Controls.Add(tabControl2, 0, 0);
			tableLayoutPanel1.Dock = DockStyle.Fill;
			tableLayoutPanel1.Location = new Point(0, 0);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 7;
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 34F));
			tableLayoutPanel1.Size = new Size(802, 546);
			tableLayoutPanel1.TabIndex = 0;
			// panel1
			panel1.Controls.Add(CancelSelectButton);
			panel1.Controls.Add(OKButton);
			panel1.Dock = DockStyle.Fill;
			panel1.Location = new Point(414, 512);
			panel1.Margin = new Padding(0);
			panel1.Name = "panel1";
			panel1.Size = new Size(388, 34);
			panel1.TabIndex = 3;
			// CancelSelectButton
			CancelSelectButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			CancelSelectButton.DialogResult = DialogResult.Cancel;
			CancelSelectButton.Location = new Point(301, 3);
			CancelSelectButton.Name = "CancelSelectButton";
			CancelSelectButton.Size = new Size(75, 23);
			CancelSelectButton.TabIndex = 66;
			CancelSelectButton.Text = "CancelButton";
			// OKButton
			OKButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			OKButton.Location = new Point(220, 3);
			OKButton.Name = "OKButton";
			OKButton.Size = new Size(75, 23);
			OKButton.TabIndex = 55;
			OKButton.Text = "OKButton";
			OKButton.Click += OKButton_Click;
			// AddSelectedSchemaButton
			AddSelectedSchemaButton.Dock = DockStyle.Fill;
			AddSelectedSchemaButton.Location = new Point(390, 232);
			AddSelectedSchemaButton.Margin = new Padding(2);
			AddSelectedSchemaButton.Name = "AddSelectedSchemaButton";
			AddSelectedSchemaButton.Size = new Size(22, 22);
			AddSelectedSchemaButton.TabIndex = 22;
			AddSelectedSchemaButton.Text = ">";
			AddSelectedSchemaButton.Click += AddSelectedSchemaButton_Click;
			// RemoveSelectedSchemaButton
			RemoveSelectedSchemaButton.Dock = DockStyle.Fill;
			RemoveSelectedSchemaButton.Location = new Point(390, 258);
			RemoveSelectedSchemaButton.Margin = new Padding(2);
			RemoveSelectedSchemaButton.Name = "RemoveSelectedSchemaButton";
			RemoveSelectedSchemaButton.Size = new Size(22, 22);
			RemoveSelectedSchemaButton.TabIndex = 33;
			RemoveSelectedSchemaButton.Text = "<";
			RemoveSelectedSchemaButton.Click += RemoveSelectedSchemaButton_Click;
			// tabControl1
			tabControl1.Controls.Add(TreeListTabPage);
			tabControl1.Dock = DockStyle.Fill;
			tabControl1.Location = new Point(417, 3);
			tabControl1.Name = "tabControl1";
			tableLayoutPanel1.SetRowSpan(tabControl1, 6);
			tabControl1.SelectedIndex = 0;
			tabControl1.Size = new Size(382, 506);
			tabControl1.TabIndex = 0;
			tabControl1.TabStop = false;
			// TreeListTabPage
			TreeListTabPage.Controls.Add(TreeList);
			TreeListTabPage.Location = new Point(4, 22);
			TreeListTabPage.Name = "TreeListTabPage";
			TreeListTabPage.Padding = new Padding(3);
			TreeListTabPage.Size = new Size(374, 480);
			TreeListTabPage.TabIndex = 0;
			TreeListTabPage.Text = "TreeListTabPage";
			TreeListTabPage.UseVisualStyleBackColor = true;
			// TreeList
			TreeList.Columns.AddRange(new[] { CaptionTreeListColumn, NameTreeListColumn, UIdTreeListColumn });
			TreeList.Dock = DockStyle.Fill;
			TreeList.Location = new Point(3, 3);
			TreeList.Margin = new Padding(0);
			TreeList.Name = "TreeList";
			TreeList.OptionsBehavior.AutoChangeParent = false;
			TreeList.OptionsBehavior.Editable = false;
			TreeList.OptionsBehavior.EnableFiltering = true;
			TreeList.OptionsBehavior.ImmediateEditor = false;
			TreeList.OptionsMenu.EnableColumnMenu = false;
			TreeList.OptionsMenu.EnableFooterMenu = false;
			TreeList.OptionsSelection.EnableAppearanceFocusedCell = false;
			TreeList.OptionsSelection.MultiSelect = true;
			TreeList.OptionsView.ShowCheckBoxes = true;
			TreeList.OptionsView.ShowIndicator = false;
			TreeList.SelectImageList = ImageCollection;
			TreeList.Size = new Size(368, 474);
			TreeList.TabIndex = 44;
			TreeList.BeforeExpand += TreeList_BeforeExpand;
			TreeList.BeforeCheckNode += TreeList_BeforeCheckNode;
			TreeList.SelectionChanged += TreeList_SelectionChanged;
			// CaptionTreeListColumn
			CaptionTreeListColumn.Caption = "CaptionTreeListColumn";
			CaptionTreeListColumn.FieldName = "Caption";
			CaptionTreeListColumn.MinWidth = 35;
			CaptionTreeListColumn.Name = "CaptionTreeListColumn";
			CaptionTreeListColumn.OptionsColumn.AllowEdit = false;
			CaptionTreeListColumn.OptionsColumn.ReadOnly = true;
			CaptionTreeListColumn.UnboundType = UnboundColumnType.String;
			CaptionTreeListColumn.Visible = true;
			CaptionTreeListColumn.VisibleIndex = 0;
			CaptionTreeListColumn.Width = 91;
			// NameTreeListColumn
			NameTreeListColumn.Caption = "NameTreeListColumn";
			NameTreeListColumn.FieldName = "Name";
			NameTreeListColumn.Name = "NameTreeListColumn";
			NameTreeListColumn.OptionsColumn.AllowEdit = false;
			NameTreeListColumn.OptionsColumn.ReadOnly = true;
			NameTreeListColumn.UnboundType = UnboundColumnType.String;
			NameTreeListColumn.Visible = true;
			NameTreeListColumn.VisibleIndex = 1;
			// UIdTreeListColumn
			UIdTreeListColumn.Caption = "UIdTreeListColumn";
			UIdTreeListColumn.FieldName = "UIdTreeListColumn";
			UIdTreeListColumn.Name = "UIdTreeListColumn";
			// tabControl2
			tabControl2.Controls.Add(GridControlTabPage);
			tabControl2.Dock = DockStyle.Fill;
			tabControl2.Location = new Point(3, 3);
			tabControl2.Name = "tabControl2";
			tableLayoutPanel1.SetRowSpan(tabControl2, 6);
			tabControl2.SelectedIndex = 0;
			tabControl2.Size = new Size(382, 506);
			tabControl2.TabIndex = 0;
			tabControl2.TabStop = false;
			// GridControlTabPage
			GridControlTabPage.Controls.Add(SchemaLookupControl);
			GridControlTabPage.Location = new Point(4, 22);
			GridControlTabPage.Name = "GridControlTabPage";
			GridControlTabPage.Padding = new Padding(3);
			GridControlTabPage.Size = new Size(374, 480);
			GridControlTabPage.TabIndex = 0;
			GridControlTabPage.Text = "GridControlTabPage";
			GridControlTabPage.UseVisualStyleBackColor = true;
			// SchemaLookupControl
			SchemaLookupControl.Dock = DockStyle.Fill;
			SchemaLookupControl.Location = new Point(3, 3);
			SchemaLookupControl.Margin = new Padding(0);
			SchemaLookupControl.Name = "SchemaLookupControl";
			SchemaLookupControl.Size = new Size(368, 474);
			SchemaLookupControl.TabIndex = 11;
			// ReportDataSetEditForm
			AcceptButton = OKButton;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = CancelSelectButton;
			ClientSize = new Size(802, 546);
			Controls.Add(tableLayoutPanel1);
			Name = "ReportDataSetEditForm";
			Text = "SelectDataSource";
			Load += SelectDataSource_Load;
			Shown += ReportDataSetEditForm_Shown;
			((ISupportInitialize)ImageCollection).EndInit();
			tableLayoutPanel1.ResumeLayout(false);
			panel1.ResumeLayout(false);
			tabControl1.ResumeLayout(false);
			TreeListTabPage.ResumeLayout(false);
			((ISupportInitialize)TreeList).EndInit();
			tabControl2.ResumeLayout(false);
			GridControlTabPage.ResumeLayout(false);
			ResumeLayout(false);
		}

		#endregion
		
		#region Fields: Private
		
		/// <summary>
		/// Replaced by InitilizeTree when a stored schema names a creator, so the form must not
		/// keep an earlier reference to it.
		/// </summary>
		private TreeListHelper _treeListHelper;
		/// <summary>
		/// Cache behind DataSource; null until that property is first read.
		/// </summary>
		private DataSet _dataSource;
		private readonly EntitySchemaDataItemManager _entitySchemaDataItemManager;
		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private SimpleButton CancelSelectButton;
		private SimpleButton OKButton;
		private TreeList TreeList;
		private TreeListColumn UIdTreeListColumn;
		private Panel panel1;
		private SimpleButton AddSelectedSchemaButton;
		private SimpleButton RemoveSelectedSchemaButton;
		private TabControl tabControl1;
		private TabPage TreeListTabPage;
		private TabControl tabControl2;
		private TabPage GridControlTabPage;
		private SchemaLookupControl SchemaLookupControl;
		
		#endregion

		#region Fields: Public

		public TreeListColumn CaptionTreeListColumn;
		public TreeListColumn NameTreeListColumn;

		#endregion
	}
}
