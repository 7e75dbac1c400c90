/*
 * Runs the Word ribbon's sign-in and template workflow against a report data service. A successful
 * login enables template selection. A chosen or stored template is then downloaded to a temp .docx
 * and opened, and its id is recorded in the add-in's OpenDocuments map (keyed by document
 * FullName) and in a custom document property, so the link survives reopening. The fields task
 * pane is matched by its window's document name and a title built from the template caption, so
 * toggling, removal and the checked state all depend on that caption matching OpenDocuments.
 * Logout and UpdateQualeTorRibbon set button states from whether ReportConnection is null.
 */
#region

using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using Norlelia.Common;
using Norlelia.Tools.MSWordReportDesigner.Authorization;
using Norlelia.Tools.MSWordReportDesigner.QualeTorServiceReference;
using Norlelia.Tools.MSWordReportDesigner.Common;
using Norlelia.Tools.MSWordReportDesigner.Properties;
using DocumentProperties = Microsoft.Office.Core.DocumentProperties;
using DocumentProperty = Microsoft.Office.Core.DocumentProperty;
using MsoDocProperties = Microsoft.Office.Core.MsoDocProperties;
using Template = Norlelia.Tools.MSWordReportDesigner.Common.Template;
using Window = Microsoft.Office.Interop.Word.Window;

#endregion

namespace Norlelia.Tools.MSWordReportDesigner
{
	// The namespace Norlelia.File (005 uses Norlelia.File.Abstractions) hides System.IO.File here.
	using File = System.IO.File;
	#region Class: QualeTorRibbon

	public partial class QualeTorRibbon
	{
		#region Properties: Private

		/// <summary>
		/// Creates the logger on first use and keeps it in _logger for every later call.
		/// </summary>
		internal Logger Logger {
			get { return _logger ?? (_logger = new Logger()); }
		}

		#endregion

		#region Methods: Ribbon events

		private void ExitButton_Click(object sender, RibbonControlEventArgs e) {
			Logout();
		}

		/// <summary>
		/// The connection is created on load, before any button can pass it to Login; the
		/// designer's placeholder labels are then replaced by localized text.
		/// </summary>
		private void QualeTorRibbon_Load(object sender, RibbonUIEventArgs e) {
			ServiceModelConnection = new Authorization.ServiceModelConnection();
			LocalizeForm();
		}

		/// <summary>
		/// A failed login leaves the ribbon unchanged. After success, the active document's custom
		/// property is checked for a previously linked template id, and if it matches a report in
		/// the service collection, the ribbon switches to edit mode and that template is downloaded
		/// and opened.
		/// </summary>
		private void AuthorizatonButton_Click(object sender, RibbonControlEventArgs e) {
			if (!Login(ServiceModelConnection)) {
				return;
			}
			AuthorizatonButton.Visible = false;
			ExitButton.Visible = true;
			SelectTemplateButton.Enabled = true;
			TemplateFieldsButton.Enabled = false;
			TemplateFieldsButton.Checked = false;
			SaveAndUploadButton.Enabled = false;
			Dictionary<string, Template> openDocuments = Globals.ThisAddIn.OpenDocuments;
			Document document = Globals.ThisAddIn.Application.ActiveDocument;
			string documentName = document.FullName;
			// Null when the document has no such property, in which case nothing is relinked.
			string templateId = ReadDocumentProperty(_customPropertyName);

			if (!string.IsNullOrEmpty(templateId)) {
				try {
					ReportConnection reportConnection = Globals.ThisAddIn.ReportConnection;
					// A malformed property value makes the Guid constructor throw FormatException;
					// only WebException from the service query is caught here.
					var templateGuid = new Guid(templateId);
					var sysModuleModel = reportConnection.SysModuleReportCollection.
						FirstOrDefault(c => c.Id == templateGuid);
					if (sysModuleModel != null) {
						// The indexer requires an entry for this document to exist already in
						// OpenDocuments.
						openDocuments[documentName].Id = sysModuleModel.Id;
						openDocuments[documentName].Caption = sysModuleModel.Caption;
						TemplateFieldsButton.Enabled = true;
						TemplateFieldsButton.Checked = true;
						SaveAndUploadButton.Enabled = true;
						// The pane is toggled before the downloaded copy is opened, so it belongs
						// to the document that was active at sign-in.
						SetFieldsTaskPaneVisibility();
						OpenSysModuleReportTemplate(sysModuleModel);
					}
				}
				catch (WebException exception) {
					Logger.ErrorLog(Localize("InvalidLoadCurrentTemplateProperty"), exception.Message);
				}
			}

			// Moves the caret to just before the final paragraph mark: with End = 120 the
			// collapsed range is 119..119.
			Range documentContent = document.Content;
			document.Range(documentContent.End - 1, documentContent.End - 1).Select();
			documentContent.GoTo(WdFindWrap.wdFindContinue);
		}

		/// <summary>
		/// Returns true once the downloaded copy is opened in Word. File I/O failures are logged
		/// and reported as false, while other exceptions, such as a WebException from the read
		/// stream, reach the caller.
		/// </summary>
		private bool OpenSysModuleReportTemplate(SysModuleReport sysModuleReport) {
			ReportConnection connection = Globals.ThisAddIn.ReportConnection;

			var tempPath = FileUtilities.GetUniqueFileName(Path.GetTempPath(), sysModuleReport.Caption, ".docx");

			try {
				// The default media stream: Mono's data service client takes no stream name ("File").
				using (var response = connection.GetReadStream(sysModuleReport, new DataServiceRequestArgs())) {
					using (var stream = File.Create(tempPath.ToString())) {
						response.Stream.CopyTo(stream);
						stream.Close();
					}
				}

				// Word opens the file only after the write stream has been disposed, so the file
				// is no longer held by this process.
				Globals.ThisAddIn.Application.Documents.Open(tempPath);
				return true;
			}
			catch (UnauthorizedAccessException exception) {
				Logger.ErrorLog(Localize("UnauthorizedAccessException"), exception.Message);
				return false;
			}
			catch (DirectoryNotFoundException exception) {
				Logger.ErrorLog(Localize("DirectoryNotFoundException"), exception.Message);
				return false;
			}
			catch (IOException exception) {
				Logger.ErrorLog(Localize("IOException"), exception.Message);
				return false;
			}
		}

		/// <summary>
		/// Documents.Open activates the new document, so the id and property below go to the
		/// downloaded copy rather than the document the button was clicked in. If no report matches
		/// the chosen id, nothing is downloaded and the current document is linked instead.
		/// </summary>
		private void SelectTemplateButton_Click(object sender, RibbonControlEventArgs e) {
			var form = new TemplateLookupForm(ServiceModelConnection) {
				StartPosition = FormStartPosition.CenterParent
			};

			if (form.ShowDialog() == DialogResult.OK) {
				var sysModuleModel =
					Globals.ThisAddIn.ReportConnection.SysModuleReportCollection.
						FirstOrDefault(c => c.Id == form.TemplateId);
				// A failed download stops here, leaving the ribbon and OpenDocuments as they were.
				if (sysModuleModel != null && !OpenSysModuleReportTemplate(sysModuleModel)) {
					return;
				}

				Dictionary<string, Template> openDocuments = Globals.ThisAddIn.OpenDocuments;
				Document document = Globals.ThisAddIn.Application.ActiveDocument;
				string documentName = document.FullName;
				// Runs before the caption in OpenDocuments changes, because RemoveFieldsTaskPane
				// finds the old pane by the caption built from the current template caption.
				RemoveFieldsTaskPane();
				openDocuments[documentName].Id = form.TemplateId;
				openDocuments[documentName].Caption = form.TemplateCaption;
				TemplateFieldsButton.Enabled = true;
				TemplateFieldsButton.Checked = true;
				SaveAndUploadButton.Enabled = true;
				// The stored id is what AuthorizatonButton_Click reads to relink this template
				// after a later sign-in.
				SetDocumentProperty(_customPropertyName, openDocuments[documentName].Id.ToString());
				SetFieldsTaskPaneVisibility();

				Range documentContent = document.Content;
				document.Range(documentContent.End - 1, documentContent.End - 1).Select();
				documentContent.GoTo(WdFindWrap.wdFindContinue);
				if (Globals.ThisAddIn.ApplyVersionFeatures) {
					// "QualeTorTab" is the Name the designer gives the custom tab.
					Globals.Ribbons.QualeTorRibbon.RibbonUI.ActivateTab("QualeTorTab");
				}
			}
		}

		private void TemplateFieldsButton_Click(object sender, RibbonControlEventArgs e) {
			SetFieldsTaskPaneVisibility();
		}

		#region Methods: private

		/// <summary>
		/// Compares names exactly and returns the first match's value as text, or null if no
		/// property has that name.
		/// </summary>
		private string ReadDocumentProperty(string propertyName) {
			var customDocumentProperties = (DocumentProperties)
				Globals.ThisAddIn.Application.ActiveDocument.CustomDocumentProperties;
			foreach (DocumentProperty item in customDocumentProperties) {
				if (item.Name == propertyName) {
					return item.Value.ToString();
				}
			}
			return null;
		}

		/// <summary>
		/// Does nothing if the value is unchanged. Otherwise it deletes the old property when its
		/// text was non-empty, adds a string property, and marks the document unsaved so the new
		/// value is kept on the next save.
		/// </summary>
		private void SetDocumentProperty(string propertyName, string newValue) {
			string docProperty = ReadDocumentProperty(propertyName);
			if (docProperty == newValue) {
				return;
			}

			var customDocsProperties = (DocumentProperties)Globals.ThisAddIn.Application.ActiveDocument.CustomDocumentProperties;
			if (!string.IsNullOrEmpty(docProperty)) {
				customDocsProperties[propertyName].Delete();
			}
			customDocsProperties.Add(propertyName, false, MsoDocProperties.msoPropertyTypeString, newValue);
			Globals.ThisAddIn.Application.ActiveDocument.Saved = false;
		}

		/// <summary>
		/// Flips visibility on the active document's fields pane. If no pane matches, the add-in
		/// creates one through AddCustomersTaskPane. Any exception is logged rather than thrown.
		/// </summary>
		private void SetFieldsTaskPaneVisibility() {
			try {
				bool taskPanelIsActive = false;
				CustomTaskPaneCollection customTaskPanes = Globals.ThisAddIn.CustomTaskPanes;
				Dictionary<string, Template> openDocuments = Globals.ThisAddIn.OpenDocuments;
				string documentName = Globals.ThisAddIn.Application.ActiveDocument.FullName;
				foreach (CustomTaskPane customTaskPane in customTaskPanes) {
					// A pane with no window unchecks the toggle button but does not end the
					// search.
					if (customTaskPane.Window == null) {
						TemplateFieldsButton.Checked = false;
						continue;
					}
					if (((Window)customTaskPane.Window).Document.FullName != documentName) {
						continue;
					}
					var customTaskPanelCaption = string.Format(new LocalizableString(
						"Norlelia.Tools.MSWordReportDesigner", "CustomTaskPanel.Caption"),
						openDocuments[documentName].Caption);
					if (customTaskPane.Title != customTaskPanelCaption) {
						continue;
					}
					// Visibility is inverted rather than set, so a call while the pane is shown
					// hides it.
					customTaskPane.Visible = !customTaskPane.Visible;
					taskPanelIsActive = true;
					break;
				}
				if (!taskPanelIsActive) {
					Globals.ThisAddIn.AddCustomersTaskPane();
				}
			}
			catch (Exception exception) {
				Logger.ErrorLog(new LocalizableString(
					"Norlelia.Tools.MSWordReportDesigner", "CustomTaskPanel.OpenException"),
					exception.Message);
			}
		}

		/// <summary>
		/// Removes at most one pane: the first whose window shows the active document and whose
		/// title matches the caption from OpenDocuments. Returning straight after RemoveAt avoids
		/// walking indexes that have shifted.
		/// </summary>
		private void RemoveFieldsTaskPane() {
			CustomTaskPaneCollection customTaskPanes = Globals.ThisAddIn.CustomTaskPanes;
			Dictionary<string, Template> openDocuments = Globals.ThisAddIn.OpenDocuments;
			string documentName = Globals.ThisAddIn.Application.ActiveDocument.FullName;

			for (int panelIndex = 0; panelIndex < customTaskPanes.Count; panelIndex++) {
				if (customTaskPanes[panelIndex].Window == null ||
						((Window)customTaskPanes[panelIndex].Window).Document.FullName != documentName) {
					continue;
				}

				var customTaskPanelCaption = string.Format(new LocalizableString(
					"Norlelia.Tools.MSWordReportDesigner", "CustomTaskPanel.Caption"),
					openDocuments[documentName].Caption);
				if (customTaskPanes[panelIndex].Title != customTaskPanelCaption) {
					continue;
				}
				customTaskPanes.RemoveAt(panelIndex);
				return;
			}
		}

		/// <summary>
		/// Resets the buttons and removes the active document's pane. It then replaces every
		/// OpenDocuments entry with a blank Template and removes all remaining panes.
		/// </summary>
		private void Logout() {
			AuthorizatonButton.Visible = true;
			ExitButton.Visible = false;
			SelectTemplateButton.Enabled = false;
			TemplateFieldsButton.Enabled = false;
			SaveAndUploadButton.Enabled = false;
			RemoveFieldsTaskPane();

			Dictionary<string, Template> openDocuments = Globals.ThisAddIn.OpenDocuments;
			// A null connection is the signed-out state that UpdateQualeTorRibbon checks.
			Globals.ThisAddIn.ReportConnection = null;
			Dictionary<string, Template>.KeyCollection docNames = openDocuments.Keys;
			// ElementAt starts a fresh enumeration of the keys on each pass, so no enumerator is
			// held open while the dictionary is written.
			for (int docIndex = 0; docIndex < docNames.Count; docIndex++) {
				openDocuments[docNames.ElementAt(docIndex)] = new Template();
			}

			CustomTaskPaneCollection customTaskPanes = Globals.ThisAddIn.CustomTaskPanes;
			// Iterates backwards so each removal leaves the indexes still to visit unchanged.
			for (int panelIndex = customTaskPanes.Count - 1; panelIndex >= 0; panelIndex--) {
				customTaskPanes.Remove(customTaskPanes[panelIndex]);
			}
		}

		/// <summary>
		/// Prefixes the key with "QualeTorRibbon.", so Localize("IOException") looks up
		/// "QualeTorRibbon.IOException".
		/// </summary>
		private string Localize(string resource) {
			return new LocalizableString("Norlelia.Tools.MSWordReportDesigner", string.Format("QualeTorRibbon.{0}", resource)).ToString();
		}

		private void LocalizeForm() {
			Func<string, string> localize = resource => Localize(resource);
			QualeTorTab.Label = localize("QualeTorTab.Caption");
			QualeTorGroup.Label = localize("QualeTorGroup.Caption");
			AuthorizatonButton.Label = localize("AuthorizatonButton.Caption");
			ExitButton.Label = localize("ExitButton.Caption");
			SelectTemplateButton.Label = localize("SelectTemplateButton.Caption");
			SaveAndUploadButton.Label = localize("SaveAndUploadButton.Caption");
			TemplateFieldsButton.Label = localize("TemplateFieldsButton.Caption");
		}

		/// <summary>
		/// Uses the template linked to the active document. If the service has no report with that
		/// id, the lookup form asks for one, and cancelling returns without saving. Only
		/// WebException is caught.
		/// </summary>
		private void SaveAndUploadButton_Click(object sender, RibbonControlEventArgs e) {
			Dictionary<string, Template> openDocuments = Globals.ThisAddIn.OpenDocuments;
			Document document = Globals.ThisAddIn.Application.ActiveDocument;
			string documentName = document.FullName;
			Template openDocument = openDocuments[documentName];
			Guid templateId = openDocument.Id;

			ReportConnection connection = Globals.ThisAddIn.ReportConnection;
			try {
				var sysModuleModel = connection.SysModuleReportCollection.
					FirstOrDefault(c => c.Id == templateId);
				if (sysModuleModel == null) {
					var form = new TemplateLookupForm(ServiceModelConnection) {
						StartPosition = FormStartPosition.CenterParent
					};

					if (form.ShowDialog() == DialogResult.OK) {
						sysModuleModel =
							connection.SysModuleReportCollection.
								FirstOrDefault(c => c.Id == form.TemplateId);
					} else {
						return;
					}
				}
				// Saving to disk first makes the uploaded bytes match what Word shows; the flag
				// marks this save for other add-in code that reads it.
				Globals.ThisAddIn.IsQualeTorSaving = true;
				Globals.ThisAddIn.Application.ActiveDocument.Save();
				Globals.ThisAddIn.IsQualeTorSaving = false;
				// FileShare.ReadWrite allows reading the file while Word still has it open.
				using (var documentStream = new FileStream(Globals.ThisAddIn.Application.ActiveDocument.FullName,
						FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
					// With closeStream set to true, the client takes ownership of the stream, and
					// SaveChanges sends its contents as the report's media.
					connection.SetSaveStream(sysModuleModel, documentStream, true, new DataServiceRequestArgs {
						ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml"
					});
					connection.SaveChanges();
				}
			}
			catch (WebException exception) {
				Logger.ErrorLog(Localize("InvalidSaveTemplate"), exception.Message);
			}
		}

		#endregion

		#region Methods: internal

		/// <summary>
		/// Succeeds only when the connection's login form closes with OK.
		/// </summary>
		internal static bool Login(ServiceModelConnection serviceModuleConnection) {
			return serviceModuleConnection.ShowLoginForm() == DialogResult.OK;
		}

		/// <summary>
		/// Syncs the buttons with the active document. When signed in, template buttons are enabled
		/// only if the document has an entry with a non-empty Id, and the toggle's Checked state
		/// follows the visibility of the matching pane. If no pane matches, Checked keeps its
		/// previous value.
		/// </summary>
		internal void UpdateQualeTorRibbon() {
			if (Globals.ThisAddIn.ReportConnection == null) {
				AuthorizatonButton.Visible = true;
				ExitButton.Visible = false;
				SelectTemplateButton.Enabled = false;
				TemplateFieldsButton.Enabled = false;
				SaveAndUploadButton.Enabled = false;
				return;
			}
			AuthorizatonButton.Visible = false;
			ExitButton.Visible = true;
			SelectTemplateButton.Enabled = true;
			Dictionary<string, Template> openDocuments = Globals.ThisAddIn.OpenDocuments;
			string documentName = Globals.ThisAddIn.Application.ActiveDocument.FullName;
			if (!openDocuments.ContainsKey(documentName)) {
				TemplateFieldsButton.Enabled = false;
				SaveAndUploadButton.Enabled = false;
				return;
			}
			if (openDocuments[documentName].Id.IsEmpty()) {
				TemplateFieldsButton.Enabled = false;
				SaveAndUploadButton.Enabled = false;
				return;
			}
			TemplateFieldsButton.Enabled = true;
			SaveAndUploadButton.Enabled = true;
			CustomTaskPaneCollection customTaskPanes = Globals.ThisAddIn.CustomTaskPanes;
			foreach (CustomTaskPane customTaskPane in customTaskPanes) {
				if (customTaskPane.Window == null || ((Window)customTaskPane.Window).Document.FullName != documentName) {
					continue;
				}
				var customTaskPanelCaption = string.Format(new LocalizableString(
					"Norlelia.Tools.MSWordReportDesigner", "CustomTaskPanel.Caption"),
					openDocuments[documentName].Caption);
				if (customTaskPane.Title == customTaskPanelCaption) {
					TemplateFieldsButton.Checked = customTaskPane.Visible;
				}
			}
		}

		#endregion

		#endregion
	}

	#endregion
}
