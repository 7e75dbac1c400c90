/*
 * Builds the contents of a Word task pane that lists the report fields of the active document's
 * template and inserts them into the document as merge fields, pictures or tables. On load it
 * queries the report connection for the template's main object, its macros and its tables, and
 * binds the resulting Field list to a grid. Row position and the IsTableField, ParentObject and
 * IsEnabled values decide what a double-click or drag inserts: a single field, a block of every
 * main-object field, or a table for one table part. All insertion happens at Word's current
 * selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Norlelia.Common;
using Norlelia.Common.Json;
using Norlelia.Tools.MSWordReportDesigner.QualeTorServiceReference;
using Norlelia.Tools.MSWordReportDesigner.Common;
using Norlelia.Tools.MSWordReportDesigner.Properties;
using Newtonsoft.Json.Linq;

namespace Norlelia.Tools.MSWordReportDesigner {

	public class ReportFieldsTaskPane : UserControl {

		/// <summary>
		/// Passed by ref for every optional COM argument of the Word interop calls that the code
		/// leaves unset.
		/// </summary>
		private Object _missing = Type.Missing;
		/// <summary>
		/// Drag threshold box centred on the last mouse-down point; a drag starts only once the
		/// cursor leaves it.
		/// </summary>
		private Rectangle _dragBoxFromMouseDown;

		private IContainer components;

		private DataGridView ReportFieldsDataGridView;


		/// <summary>
		/// Each name serves as both the bound Field property and the grid column name, so cells are
		/// read as row.Cells[name] throughout.
		/// </summary>
		private const string CaptionPropertyName = "Caption";
		private const string IsTableFieldPropertyName = "IsTableField";
		private const string ParentObjectPropertyName = "ParentObject";
		private const string IsEnabledPropertyName = "IsEnabled";
		private const string MetaPathPropertyName = "MetaPath";
		private const string DataValueTypePropertyName = "DataValueType";

		public ReportFieldsTaskPane() {
			InitializeComponent();
		}

		#region Methods: Private

		/// <summary>
		/// Columns must exist before DataSource is set, because AutoGenerateColumns is turned off
		/// and binding works through DataPropertyName.
		/// </summary>
		private void CreateDataGridColumn(string dataPropertyName, string name, bool visible = true) {
			var column = new DataGridViewTextBoxColumn {
				DataPropertyName = dataPropertyName,
				Name = name,
				Visible = visible
			};
			ReportFieldsDataGridView.Columns.Add(column);
		}

		private void AddField(List<Field> fields, string caption, string parentObject,
			bool isTableField, bool isEnabled, string dataValueType) {
			fields.Add(new Field(caption, parentObject, isTableField, isEnabled, dataValueType));
		}


		/// <summary>
		/// Reads one macro JSON object. A missing "dataValueType" becomes empty, which InsertField
		/// routes to a plain merge field.
		/// </summary>
		private void AddField(List<Field> fields, JToken column, string parentObject, bool isTableField, bool isEnabled) {
			string caption = column.Value<string>("caption");
			string dataValueType = column.Value<string>("dataValueType") ?? string.Empty;
			AddField(fields, caption, parentObject, isTableField, isEnabled, dataValueType);
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Builds rows in display order: main object header, its macros, then an unselectable
		/// table-part header, then each table's header followed by its macros. Only Caption is
		/// visible; the hidden columns carry the data that later decides what gets inserted.
		/// </summary>
		private void ReportFieldsTaskPane_Load(object sender, EventArgs e) {
			ReportFieldsDataGridView.Focus();
			ReportFieldsDataGridView.AutoGenerateColumns = false;
			CreateDataGridColumn(CaptionPropertyName, CaptionPropertyName);
			CreateDataGridColumn(IsTableFieldPropertyName, IsTableFieldPropertyName, false);
			CreateDataGridColumn(ParentObjectPropertyName, ParentObjectPropertyName, false);
			CreateDataGridColumn(IsEnabledPropertyName, IsEnabledPropertyName, false);
			CreateDataGridColumn(MetaPathPropertyName, MetaPathPropertyName, false);
			CreateDataGridColumn(DataValueTypePropertyName, DataValueTypePropertyName, false);

			var fields = new List<Field>();


			Dictionary<string, Template> openDocuments = Globals.ThisAddIn.OpenDocuments;
			string filePath = Globals.ThisAddIn.Application.ActiveDocument.FullName;
			// Expects the active document to be registered in OpenDocuments under its full path.
			Guid templateId = openDocuments[filePath].Id;

			ReportConnection connection = Globals.ThisAddIn.ReportConnection;
			// Expects a report record with the template's Id; FirstOrDefault is dereferenced
			// directly.
			Guid? schemaId = connection.SysModuleReportCollection.Where(c => c.Id == templateId)
				.Select(x => new { ModuleSchemaId = (Guid?)x.SysModule.SysModuleEntity.SysEntitySchemaUId })
				.FirstOrDefault().ModuleSchemaId;

			var entitySchema = connection.VwSysSchemaInWorkspaceCollection.Where(c => c.UId == schemaId)
					.Select(x => new { Caption = x.Caption })
			.FirstOrDefault();
			string mainCaption = string.Format(new LocalizableString("Norlelia.Tools.MSWordReportDesigner",
				"CustomTaskPanel.ObjectCaption"), entitySchema.Caption);

			// Empty ParentObject marks this row as a header; choosing it inserts every main-object
			// field through CreateMainPart.
			AddField(fields, mainCaption, String.Empty, false, true, string.Empty);

			string templateMacros = connection.SysModuleReportCollection.Where(c => c.Id == templateId)
				.Select(x => new { MacrosList = x.MacrosList })
				.FirstOrDefault().MacrosList;
			var macrosCollection = Json.Deserialize(templateMacros) as JArray;
			if (macrosCollection != null) {
				foreach(var macros in macrosCollection) {
					// Main-object macros take the entity caption as ParentObject, which makes them
					// single insertable fields.
					AddField(fields, macros, entitySchema.Caption, false, true);
				}
			}

			// Tables are sorted by name and capped at 10000 rows read from the connection.
			IEnumerable<dynamic> tables = connection.SysModuleReportTableCollection
				.Where(x => x.SysModuleReport.Id == templateId)
				.OrderBy(x => x.Name)
				.Select(x => new { Caption = x.Caption, MacrosList = x.MacrosList })
				.Take(10000)
				.ToList();

			if (tables.Count() > 0) {
				//Создаем заголовок таблицы, для которой отображаем поля макросов
				AddField(fields, string.Format(new LocalizableString("Norlelia.Tools.MSWordReportDesigner",
					"CustomTaskPanel.TablePartCaption"), entitySchema.Caption), String.Empty, true, false, string.Empty);
				foreach (var table in tables) {
					//Создаем заголовок первого уровня отображения макросов
					AddField(fields, table.Caption, String.Empty, true, true, string.Empty);

					//Отображаем макросы таблицы
					JArray templateTableMacros = Json.Deserialize(table.MacrosList) as JArray;
					if (templateTableMacros != null) {
						foreach (var macros in templateTableMacros) {
							// Table macros take the table caption as ParentObject so
							// InsertFieldToDocument prefixes it, e.g. "Orders" plus "Amount" gives
							// "Orders.Amount".
							AddField(fields, macros, table.Caption, true, true);
						}
					}
				}
			}

			ReportFieldsDataGridView.DataSource = fields;

			ReportFieldsDataGridView.Invalidate();


		}

		/// <summary>
		/// Disabled rows such as the table-part header are ignored.
		/// </summary>
		private void ReportFieldsDataGridView_DoubleClick(object sender, EventArgs e) {
			if (!IsSelectedRowEnabled())
				return;
			InsertFieldToDocument();
		}

		/// <summary>
		/// Chooses the action from the current row: a non-table field inserts itself, the main
		/// header inserts all main fields, a table field inserts "Table.Field", and a table header
		/// builds a whole table.
		/// </summary>
		private void InsertFieldToDocument() {
			DataGridViewRow currentRow = ReportFieldsDataGridView.CurrentRow;
			string name = currentRow.Cells[CaptionPropertyName].Value.ToString();
			bool isTableField = (bool)currentRow.Cells[IsTableFieldPropertyName].Value;
			string parentObject = currentRow.Cells[ParentObjectPropertyName].Value.ToString();
			var dataValueType = (string)currentRow.Cells[DataValueTypePropertyName].Value;

			if (!isTableField) {
				if (!string.IsNullOrEmpty(parentObject)) {
					InsertField(dataValueType, name);
				} else {
					CreateMainPart();
				}
			} else {
				if (!string.IsNullOrEmpty(parentObject)) {
					name = parentObject + "." + name;
					InsertField(dataValueType, name);
				} else {
					InsertTablePart(name);
				}
			}
		}

		/// <summary>
		/// Renders the field text onto the EmptyImage resource, saves it as a temporary PNG and
		/// embeds it (not linked) in the document. A range given places it inline there; otherwise
		/// it is added as a floating shape. The shape is named with the field text, then made
		/// inline.
		/// </summary>
		private void InsertImageField(object fieldText, Microsoft.Office.Interop.Word.Range range = null) {
			Microsoft.Office.Interop.Word.Document document = Globals.ThisAddIn.Application.ActiveDocument;
			// ImageFormat.Png.ToString() yields "Png", so the temp file gets the extension ".Png".
			string tempFile = Path.ChangeExtension(Path.GetTempFileName(), ImageFormat.Png.ToString());
			Bitmap emptyImage = Resources.EmptyImage;
			using (Graphics graphics = Graphics.FromImage(emptyImage)) {
				graphics.DrawString(fieldText.ToString(), Font, new SolidBrush(Color.Black), 0, 0);
			}
			emptyImage.Save(tempFile, ImageFormat.Png);
			Microsoft.Office.Interop.Word.Shape shape = null;
			object linkToFile = false;
			object saveWithDocument = true;
			if (range != null) {
				shape = range.InlineShapes.AddPicture(tempFile, ref linkToFile, ref saveWithDocument, ref _missing)
					.ConvertToShape();
			} else {
				shape = document.Shapes.AddPicture(tempFile, ref linkToFile, ref saveWithDocument, ref _missing,
					ref _missing, ref _missing, ref _missing, ref _missing);
			}
			shape.Name = fieldText.ToString();
			shape.ConvertToInlineShape();
		}

		/// <summary>
		/// Adds a MERGEFIELD at the given range or, if none, at the current selection.
		/// </summary>
		private void InsertStringField(object fieldText, Microsoft.Office.Interop.Word.Range range = null) {
			range = range ?? Globals.ThisAddIn.Application.Selection.Range;
			// Despite its name, this holds the field type passed to Fields.Add.
			object missing = Microsoft.Office.Interop.Word.WdFieldType.wdFieldMergeField;
			// Text containing a space is quoted so Word keeps it as one field name, e.g. Due date
			// becomes "Due date".
			if (fieldText.ToString().Split(' ').Length > 1) {
				fieldText = "\"" + fieldText + "\"";
			}
			range.Fields.Add(range, ref missing, ref fieldText, ref _missing);
		}

		/// <summary>
		/// "Image" and "Binary" types become picture placeholders; any other value, including
		/// empty, becomes a merge field.
		/// </summary>
		private void InsertField(string dataValueType, object fieldText, Microsoft.Office.Interop.Word.Range range = null) {
			switch (dataValueType) {
				case "Image":
				case "Binary":
					InsertImageField(fieldText, range);
					break;
				default:
					InsertStringField(fieldText, range);
					break;
			}
		}

		/// <summary>
		/// Collects every non-table row with a ParentObject, i.e. the main-object macros, and types
		/// each as "Caption : " plus its field and a line break at the moving selection.
		/// </summary>
		private void CreateMainPart() {
			Microsoft.Office.Interop.Word.Application app = Globals.ThisAddIn.Application;

			var fieldsTexts = new List<string>();
			var dataValueTypes = new List<string>();

			DataGridViewRowCollection dataGridRows = this.ReportFieldsDataGridView.Rows;

			for (int i = 0; i < dataGridRows.Count; i++) {
				var parentObject = dataGridRows[i].Cells[ParentObjectPropertyName].Value.ToString();
				if (!(bool)dataGridRows[i].Cells[IsTableFieldPropertyName].Value && !string.IsNullOrEmpty(parentObject)) {
					var fieldText = dataGridRows[i].Cells[CaptionPropertyName].Value.ToString();
					fieldsTexts.Add(fieldText);
					var valueTypes = (string)dataGridRows[i].Cells[DataValueTypePropertyName].Value;
					dataValueTypes.Add(valueTypes);
				}
			}

			bool applyVersionFeatures = Globals.ThisAddIn.ApplyVersionFeatures;
			// When this flag is set, the inserts are wrapped in one custom undo record so a single
			// Undo removes them all.
			if (applyVersionFeatures) {
				app.UndoRecord.StartCustomRecord("");
			}

			for (int i = 0; i < fieldsTexts.Count; i++) {
				Microsoft.Office.Interop.Word.Selection selection = app.Selection;
				selection.TypeText(fieldsTexts[i]);
				selection.TypeText(" : ");
				InsertField(dataValueTypes[i], fieldsTexts[i], selection.Range);
				selection.TypeText("\r\n");
			}

			if (applyVersionFeatures) {
				app.UndoRecord.EndCustomRecord();
			}
		}

		/// <summary>
		/// Builds a two-row table with one column per field of the chosen table: captions in row 1
		/// and "Table.Field" fields in row 2. With fields Name and Amount in table Orders, row 2
		/// holds Orders.Name and Orders.Amount.
		/// </summary>
		private void InsertTablePart(object fieldText) {

			Microsoft.Office.Interop.Word.Application app = Globals.ThisAddIn.Application;
			Microsoft.Office.Interop.Word.Document doc = app.ActiveDocument;
			Microsoft.Office.Interop.Word.Range range = app.Selection.Range;

			var fieldsTexts = new List<string>();
			var dataValueTypes = new List<string>();

			DataGridViewRowCollection dataGridRows = this.ReportFieldsDataGridView.Rows;

			for (int i = 0; i < dataGridRows.Count; i++) {
				var isTableField = (bool)dataGridRows[i].Cells[IsTableFieldPropertyName].Value;
				var parentObject = dataGridRows[i].Cells[ParentObjectPropertyName].Value;
				// Both operands are typed object here, so == compares references rather than
				// string contents.
				if (isTableField && parentObject == fieldText) {
					var fieldText1 = dataGridRows[i].Cells[CaptionPropertyName].Value.ToString();
					fieldsTexts.Add(fieldText1);
					var valueTypes = (string)dataGridRows[i].Cells[DataValueTypePropertyName].Value;
					dataValueTypes.Add(valueTypes);
				}
			}

			// A table with no fields inserts nothing and opens no undo record.
			if (fieldsTexts.Count == 0) {
				return;
			}
			object missing = Missing.Value;
			bool applyVersionFeatures = Globals.ThisAddIn.ApplyVersionFeatures;
			if (applyVersionFeatures) {
				app.UndoRecord.StartCustomRecord("");
			}

			// HACK-1719 добавление пробела между абзацами
			app.Selection.TypeText(" ");
			// The table is added at the range captured before the space was typed.
			Microsoft.Office.Interop.Word.Table table = doc.Tables.Add(range, 2, fieldsTexts.Count, ref missing, ref missing);

			for (int i = 1; i <= fieldsTexts.Count(); i++) {
				table.Cell(1, i).Range.Text = fieldsTexts[i - 1];
				object fieldText1 = fieldText + "." + fieldsTexts[i - 1];
				Microsoft.Office.Interop.Word.Range tableRange = table.Cell(2, i).Range;
				// Добавляем поля в ячейку с условием, что она последняя
				Microsoft.Office.Interop.Word.Range tableInsertRange = doc.Range(tableRange.Start, tableRange.End - 1);
				InsertField(dataValueTypes[i - 1], fieldText1, tableInsertRange);
			}

			table.ApplyStyleHeadingRows = true;
			table.Range.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphCenter;
			table.Borders.OutsideLineStyle = Microsoft.Office.Interop.Word.WdLineStyle.wdLineStyleSingle;
			table.Borders.InsideLineStyle = Microsoft.Office.Interop.Word.WdLineStyle.wdLineStyleSingle;

			if (applyVersionFeatures) {
				app.UndoRecord.EndCustomRecord();
			}
		}

		/// <summary>
		/// Rows with a null or empty ParentObject are headers and are drawn bold on light gray,
		/// including when selected.
		/// </summary>
		private void ReportFieldsDataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e) {
			var dataGridView = sender as DataGridView;
			DataGridViewRow row = dataGridView.Rows[e.RowIndex];
			if (row != null) {
				if (row.Cells[ParentObjectPropertyName].Value == null
					|| string.IsNullOrEmpty(row.Cells[ParentObjectPropertyName].Value.ToString())) {
					e.CellStyle.Font = new Font(e.CellStyle.Font, FontStyle.Bold);
					e.CellStyle.BackColor = Color.LightGray;
					e.CellStyle.SelectionBackColor = Color.LightGray;
				}
			}
		}

		/// <summary>
		/// Records the drag box only for enabled rows; its size comes from the system drag
		/// threshold.
		/// </summary>
		private void ReportFieldsDataGridView_MouseDown(object sender, MouseEventArgs e) {
			if (!IsSelectedRowEnabled())
				return;
			Size dragSize = SystemInformation.DragSize;
			_dragBoxFromMouseDown = new Rectangle(
				new Point(e.X - (dragSize.Width / 2), e.Y - (dragSize.Height / 2)),
				dragSize);
		}

		private void ReportFieldsDataGridView_MouseMove(object sender, MouseEventArgs e) {
			if (!IsSelectedRowEnabled())
				return;
			// A drag starts only with the left button held, after a mouse-down has set the box,
			// and once the cursor leaves it.
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left &&
				_dragBoxFromMouseDown != Rectangle.Empty && !_dragBoxFromMouseDown.Contains(e.X, e.Y)) {
				// The dragged data is a dummy space; if any drop target accepts it, the field is
				// inserted at Word's selection, not at the drop point.
				const string strDummyInsertdata = " ";
				if (DoDragDrop(strDummyInsertdata, DragDropEffects.All) != DragDropEffects.None) {
					InsertFieldToDocument();
				}
			}
		}

		/// <summary>
		/// Returns false when no row is current or its IsEnabled cell is false.
		/// </summary>
		private bool IsSelectedRowEnabled() {
			DataGridViewRow currentRow = ReportFieldsDataGridView.CurrentRow;
			if (currentRow == null || !(bool)currentRow.Cells[IsEnabledPropertyName].Value) {
				return false;
			}
			return true;
		}

		#endregion

		#region Methods: Protected

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Sets the grid to read-only, single-select, with no headers, and wires the formatting,
		/// double-click, drag and load handlers.
		/// </summary>
		private void InitializeComponent() {
			var dataGridViewCellStyle1 = new DataGridViewCellStyle();
			ReportFieldsDataGridView = new DataGridView();
			((ISupportInitialize) (ReportFieldsDataGridView)).BeginInit();
			SuspendLayout();
			// 
			// ReportFieldsDataGridView
			// 
			ReportFieldsDataGridView.AllowUserToAddRows = false;
			ReportFieldsDataGridView.AllowUserToDeleteRows = false;
			ReportFieldsDataGridView.AllowUserToResizeRows = false;
			ReportFieldsDataGridView.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
			ReportFieldsDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			ReportFieldsDataGridView.BackgroundColor = Color.White;
			ReportFieldsDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			ReportFieldsDataGridView.ColumnHeadersVisible = false;
			dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = SystemColors.Window;
			dataGridViewCellStyle1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (204)));
			dataGridViewCellStyle1.ForeColor = SystemColors.ControlText;
			dataGridViewCellStyle1.SelectionBackColor = SystemColors.MenuHighlight;
			dataGridViewCellStyle1.SelectionForeColor = SystemColors.ControlText;
			dataGridViewCellStyle1.WrapMode = DataGridViewTriState.False;
			ReportFieldsDataGridView.DefaultCellStyle = dataGridViewCellStyle1;
			ReportFieldsDataGridView.EditMode = DataGridViewEditMode.EditProgrammatically;
			ReportFieldsDataGridView.GridColor = Color.White;
			ReportFieldsDataGridView.Location = new Point(10, 10);
			ReportFieldsDataGridView.MultiSelect = false;
			ReportFieldsDataGridView.Name = "ReportFieldsDataGridView";
			ReportFieldsDataGridView.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			ReportFieldsDataGridView.RowHeadersVisible = false;
			ReportFieldsDataGridView.Size = new Size(230, 376);
			ReportFieldsDataGridView.TabIndex = 0;
			ReportFieldsDataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(ReportFieldsDataGridView_CellFormatting);
			ReportFieldsDataGridView.DoubleClick += new EventHandler(ReportFieldsDataGridView_DoubleClick);
			ReportFieldsDataGridView.MouseDown += new MouseEventHandler(ReportFieldsDataGridView_MouseDown);
			ReportFieldsDataGridView.MouseMove += new MouseEventHandler(ReportFieldsDataGridView_MouseMove);
			// 
			// ReportFieldsTaskPane
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(ReportFieldsDataGridView);
			Name = "ReportFieldsTaskPane";
			Size = new Size(250, 400);
			Load += new EventHandler(ReportFieldsTaskPane_Load);
			((ISupportInitialize)(ReportFieldsDataGridView)).EndInit();
			ResumeLayout(false);
		}
		#endregion
	}
}
