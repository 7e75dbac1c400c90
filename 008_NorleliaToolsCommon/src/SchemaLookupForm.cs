/*
 * A dialog that lists schemas from the service connection and lets the user pick one. Initilize
 * binds the grid to the list the user service returns. Load localizes the captions, and Shown
 * moves focus to the grid. Either an OK click or a grid double-click stores the one selected row
 * as a DataItem and closes the dialog with OK; SelectedSchema then returns that row.
 */
namespace Norlelia.Tools.Common
{

	using System;
	using System.Windows.Forms;
	using Norlelia.Common;
	using Norlelia.Core.ServiceModelContract;

	public partial class SchemaLookupForm : BaseForm
	{

		#region Constructors: Internal

		/// <summary>
		/// This constructor attaches no double-click handler, so only the OK button can pick a row.
		/// </summary>
		internal SchemaLookupForm()
		{
			InitializeComponent();
		}

		#endregion

		#region Constructors: Public

		public SchemaLookupForm(IServiceModelConnection serviceModuleConnection):base(serviceModuleConnection)
		{
			InitializeComponent();
		    SchemaLookupControl.GridView.DoubleClick += GridView_DoubleClick;
		}

		#endregion

		#region Properties: Public

        public DataItem SelectedSchema {
			get {
				return _selectedSchema;
			}
		}

		/// <summary>
		/// This is true only after the OK or double-click path has stored a row.
		/// </summary>
		public bool IsSelectedSchemaInitilized {
			get {
				return _selectedSchema != null;
			}
		}

		#endregion

		#region Methods: Private

		private void SelectSchema_Load(object sender, EventArgs e) {
			LocalizeForm();
		}

		private void SchemaLookupForm_Shown(object sender, EventArgs e) {
			SchemaLookupControl.Focus();
		}

		#endregion

		#region Methods: Protected

		protected override void LocalizeForm() {
			base.LocalizeForm();
			Func<string, string>resourceValue = resource => new LocalizableString("Norlelia.Tools.Common", "SelectSchema."+resource+".Caption").ToString();
			Text = resourceValue("Caption");
			SchemaLookupControl.Localize();
			OkButton.Text = new LocalizableString("Norlelia.Tools.Common", "OkButton.Caption").ToString();
			CancelSelectButton.Text = new LocalizableString("Norlelia.Tools.Common", "CancelSelectButton.Caption").ToString();
		}

		#endregion
		
		private void OkButton_Click(object sender, EventArgs e) {
			int[] selectedRows = SchemaLookupControl.GridView.GetSelectedRows();
			// Unless exactly one row is selected, nothing is stored and the dialog stays open.
			if((selectedRows == null) || (selectedRows.Length != 1)) {
				return;
			}
            // The cast requires every row of the bound data source to be a DataItem.
            _selectedSchema = (DataItem)SchemaLookupControl.GridView.GetRow(selectedRows[0]);
			DialogResult = DialogResult.OK;
		}
		
		public void Initilize(string schemaManagerName) {
		    // Call this before showing the dialog so that the grid has rows to pick from.
		    var schemas = ServiceModelConnection.UserService.GetSchemas(schemaManagerName, Guid.Empty);
		    SchemaLookupControl.GridControl.DataSource = schemas;
		}

	    private void GridView_DoubleClick(object sender, EventArgs e) {
			int[] selectedRows = SchemaLookupControl.GridView.GetSelectedRows();
			if((selectedRows == null) || (selectedRows.Length != 1)) {
				return;
			}
            _selectedSchema = (DataItem)SchemaLookupControl.GridView.GetRow(selectedRows[0]);
			DialogResult = DialogResult.OK;
		}

	}
}
