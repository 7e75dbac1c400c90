/*
 * Lets the user pick an MS Word report template from a grid grouped by module, and exposes the
 * chosen row's id and caption once the dialog closes. Load localizes the captions, and Shown
 * builds the grid columns and fills them from the add-in's report connection, putting a header row
 * with an empty id before each module's reports. Cell formatting shades those header rows, and the
 * OK path ignores them because TemplateId reads as empty there. Enter, double-click and the OK
 * button all lead to a yes/no confirmation that sets DialogResult to OK. Escape and the exit
 * button cancel.
 */
namespace Norlelia.Tools.MSWordReportDesigner
{
	#region Using Derictives

	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	using Norlelia.Common;
	using Norlelia.Tools.MSWordReportDesigner.Authorization;
	using Norlelia.Tools.MSWordReportDesigner.QualeTorServiceReference;
	using Norlelia.Tools.MSWordReportDesigner.Common;

	#endregion

	public partial class TemplateLookupForm : BaseForm
	{
		#region Constants: Private

		private const string _customPropertyName = "QualeTorTemplateId";

		#endregion

		public TemplateLookupForm()
			: base()
			{
			InitializeComponent();
		}

		public TemplateLookupForm(IServiceModelConnection serviceModuleConnection)
			: base(serviceModuleConnection)
		{
			InitializeComponent();
		}


		#region Properties: Public

		/// <summary>
		/// Parses the hidden Id cell of the current row, so a module header row yields Guid.Empty,
		/// the same value as when no row is current.
		/// </summary>
		public Guid TemplateId
		{
			get {
				var currentRow = TemplateDataGridView.CurrentRow;
				if (currentRow != null) {
					return new Guid(currentRow.Cells["Id"].Value.ToString());
				}
				else {
					return Guid.Empty;
				}
				
			}
		}

		public string TemplateCaption
		{
			get
			{
				var currentRow = TemplateDataGridView.CurrentRow;
				if (currentRow != null)
				{
					return currentRow.Cells["Caption"].Value.ToString();
				}
				else
				{
					return string.Empty;
				}

			}
		}

		#endregion


		#region Methods: Private

		/// <summary>
		/// Double-click goes through the OK button's handler, so it gets the same confirmation;
		/// with no rows the click is ignored.
		/// </summary>
		private void TemplateDataGridView_DoubleClick(object sender, EventArgs e) {
			if (TemplateDataGridView.Rows.Count == 0) {
				return;
			}
			OKButton.PerformClick();
		}

		private void TemplateLookupForm_Load(object sender, EventArgs e) {
		  LocalizeForm();
		}

		/// <summary>
		/// Columns are built here rather than in the designer, with automatic generation off, so
		/// only the Id and Caption properties of the bound Template objects are shown.
		/// </summary>
		private void TemplateLookupForm_Shown(object sender, EventArgs e) {
		  TemplateDataGridView.Focus();
		  Func<string, string> loc = (resource) => {
			  return new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "SysModuleReportsForm." + resource).ToString();
		  };
		  TemplateDataGridView.AutoGenerateColumns = false;
		  var templateColumn = new DataGridViewTextBoxColumn();
		  templateColumn.DataPropertyName = "Id";
		  templateColumn.Name = "Id";
		  templateColumn.Visible = false;
		  var templateCaptionColumn = new DataGridViewTextBoxColumn();
		  templateCaptionColumn.DataPropertyName = "Caption";
		  templateCaptionColumn.Name = "Caption";
		  templateCaptionColumn.HeaderText = loc("TemplateDataGridViewColumn.Caption");
		  TemplateDataGridView.Columns.Add(templateColumn);
		  TemplateDataGridView.Columns.Add(templateCaptionColumn);
		  var openDocuments = Globals.ThisAddIn.OpenDocuments;
		  var fullFileName = Globals.ThisAddIn.Application.ActiveDocument.FullName;
		  var reportConnection = Globals.ThisAddIn.ReportConnection;
		  try {
			// Only "MS Word" reports, at most 10000, are loaded. They are sorted by module caption
			// and then by report caption, so each module's reports are contiguous, which the
			// grouping loop below relies on.
			var sysModuleReportQuery = reportConnection.SysModuleReportCollection.Where(c => c.Type.Name.Equals("MS Word")).OrderBy(x => x.SysModule.Caption).ThenBy(x => x.Caption).Select(
				x => new {x.Id, x.Caption, SysModuleId = x.SysModule.Id, SysModuleCaption = x.SysModule.Caption}).Take(10000);
			var sysModuleReportList = sysModuleReportQuery.ToList();
			// With no reports the grid stays unbound and OK is disabled, so only cancelling
			// remains.
			if (sysModuleReportList.Count == 0) {
			  Logger.InformationLog(loc("SysModuleReportsForm.EmptyResponse"), "");
			  OKButton.Enabled = false;
			  return;
			}
			var dataSource = new List<Template>();
			var lastModuleId = Guid.Empty;
			// A header row with Guid.Empty and the module caption is added whenever the module id
			// changes. For example, reports A1 and A2 in module A and then B1 give rows [A, A1,
			// A2, B, B1].
			foreach (var record in sysModuleReportList) {
			  if (GuidUtilities.IsEmpty(lastModuleId) || lastModuleId != record.SysModuleId) {
				lastModuleId = record.SysModuleId;
				dataSource.Add(new Template(Guid.Empty, record.SysModuleCaption));
			  }
			  dataSource.Add(new Template(record.Id, record.Caption));
			}
			TemplateDataGridView.DataSource = dataSource;
		  }
		  catch (System.Net.WebException webException) {
			Logger.ErrorLog(loc("SysModuleReportsForm.InvalidResponse"), webException.Message);
		  }
		}

		private void OKButton_Click(object sender, EventArgs e) {
		  OKButtonClick();
		}

		private string ReadDocumentProperty(string propertyName) {
			foreach (Microsoft.Office.Core.DocumentProperty item in (Microsoft.Office.Core.DocumentProperties)Globals.ThisAddIn.Application.ActiveDocument.CustomDocumentProperties) {
				if (item.Name == propertyName) {
					return item.Value.ToString();
				}
			}
			return null;
		}

		/// <summary>
		/// A header row or an empty selection does nothing. Answering No keeps the dialog open so
		/// another template can be chosen.
		/// </summary>
		private void OKButtonClick() {
		  if (GuidUtilities.IsEmpty(TemplateId)) {
			return;
		  }
		  if (MessageBox.Show((string)new LocalizableString("Norlelia.Tools.MSWordReportDesigner",
				  "SelectSysModuleReportTemplate.Message"),
			  (string)new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "InformationMessage.Caption"),
			  MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
			DialogResult = DialogResult.OK;
		  }
		}

		/// <summary>
		/// KeyPreview is set on the form, so Enter reaches this handler first, and marking it
		/// handled keeps the grid from moving to the next row.
		/// </summary>
		private void TemplateLookupForm_KeyDown(object sender, KeyEventArgs e) {
		  if (e.KeyData == Keys.Enter) {
			OKButtonClick();
			e.Handled = true;
			return;
		  }
		  if (e.KeyData == Keys.Escape) {
			DialogResult = DialogResult.Cancel;
		  }
		}


		/// <summary>
		/// Rows whose Id is null or empty are module headers. They are drawn bold on light gray,
		/// and their selection color is the same gray, so selecting one shows no highlight.
		/// </summary>
		private void TemplateDataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e) {
		  DataGridViewRow dataGridCurrentRow = (sender as DataGridView).Rows[e.RowIndex];
		  if (dataGridCurrentRow != null) {
			if (dataGridCurrentRow.Cells["Id"].Value == null || GuidUtilities.IsEmpty(new Guid(dataGridCurrentRow.Cells["Id"].Value.ToString()))) {
			  e.CellStyle.Font = new Font(e.CellStyle.Font, FontStyle.Bold);
			  e.CellStyle.BackColor = Color.LightGray;
			  e.CellStyle.SelectionBackColor = Color.LightGray;
			}
		  }
		}

		

		#endregion
		#region Methods: Protected

		/// <summary>
		/// Runs from the Load handler, before the form is shown.
		/// </summary>
		protected override void LocalizeForm() {
		  base.LocalizeForm();
		  Func<string, string> loc = (resource) => {
			return new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "SysModuleReportsForm." + resource).ToString();
		  };
		  Text = loc("Caption");
		  OKButton.Text = loc("DoLoginButton.Caption");
		  ExitButton.Text = loc("ExitButton.Caption");
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
	}

}
