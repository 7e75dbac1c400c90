/*
 * Drives a Word ribbon that lets a user sign in to a report server, pull a report template into
 * Word, edit it with a fields task pane and upload it back. Login state lives in
 * Globals.ThisAddIn.CreatioConnection: Logout sets it to null, and UpdateQualeTorRibbon derives
 * the button state from it. Each open document is tracked in Globals.ThisAddIn.OpenDocuments by
 * its full path, holding the linked template Id and Caption. The Id is also written to a custom
 * document property, so a saved template can be re-linked after the next sign-in. Task panes are
 * matched to a document by the path of their window's document plus a title built from the
 * localized caption format and the template Caption, so Caption must still hold the old value when
 * a pane is looked up or removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Ribbon;
using Norlelia.Common;
using Norlelia.Reporting.Word.DesignServiceClient;
using Norlelia.Tools.MSWordReportDesigner.Authorization;
using Norlelia.Tools.MSWordReportDesigner.Common;
using Task = System.Threading.Tasks.Task;
using Template = Norlelia.Tools.MSWordReportDesigner.Common.Template;

namespace Norlelia.Tools.MSWordReportDesigner
{
	public partial class QualeTorRibbon : RibbonBase
	{
		/// <summary>
		/// Created on first access and reused by every later call.
		/// </summary>
		internal Logger Logger
		{
			get
			{
				if (_logger == null)
				{
					_logger = new Logger();
				}
				return _logger;
			}
		}

		private void ExitButton_Click(object sender, RibbonControlEventArgs e)
		{
			Logout();
		}

		#region Методы

		/// <summary>
		/// Runs after the constructor's InitializeComponent, so the localized labels set here
		/// replace the designer placeholder labels.
		/// </summary>
		private void QualeTorRibbon_Load(object sender, RibbonUIEventArgs e)
		{
			CreatioConnection = new CreatioConnection();
			LocalizeForm();
		}

		/// <summary>
		/// Signs in and switches the ribbon to the logged-in layout. If the active document carries
		/// a stored template Id, it re-links the document to that report and opens a fresh copy of
		/// the template from the server.
		/// </summary>
		private async void AuthorizatonButton_Click(object sender, RibbonControlEventArgs e)
		{
			if (!Login(CreatioConnection))
			{
				return;
			}
			AuthorizatonButton.Visible = false;
			ExitButton.Visible = true;
			SelectTemplateButton.Enabled = true;
			// The fields toggle and the upload button start off and are only enabled below, once
			// report settings for the stored Id come back.
			TemplateFieldsButton.Enabled = false;
			TemplateFieldsButton.Checked = false;
			SaveAndUploadButton.Enabled = false;
			#region CheckCurrentTemplateProperty
			Dictionary<string, Template> openDocuments = Globals.ThisAddIn.OpenDocuments;
			Document currentDocument = Globals.ThisAddIn.Application.ActiveDocument;
			string activeDocumentId = currentDocument.FullName;
			// Null when the document has no such custom property, which skips the re-link block
			// and leaves only the cursor move below.
			string currentTemplateIdentity = ReadDocumentProperty(_customPropertyName);
			if (!string.IsNullOrEmpty(currentTemplateIdentity))
			{
				try
				{
					// The property holds the Guid text written by SetDocumentProperty in
					// SelectTemplateButton_Click.
					var currentTemplateId = new Guid(currentTemplateIdentity);
					var reportSettings = await Globals.ThisAddIn.CreatioConnection.GetReportSettings(currentTemplateId);
					if (reportSettings != null)
					{
						// The indexer requires the active document to already have an entry keyed
						// by its full path.
						openDocuments[activeDocumentId].Id = reportSettings.ReportId;
						openDocuments[activeDocumentId].Caption = reportSettings.MainDataObjectSettings.Caption;
						TemplateFieldsButton.Enabled = true;
						TemplateFieldsButton.Checked = true;
						SaveAndUploadButton.Enabled = true;
						// Id and Caption are set first because SetFieldsTaskPaneVisibility builds
						// the pane title from Caption.
						SetFieldsTaskPaneVisibility();
						await OpenSysModuleReportTemplate(reportSettings);
					}
				}
				catch (System.Net.WebException exc)
				{
					Logger.ErrorLog(Localize("InvalidLoadCurrentTemplateProperty"), exc.Message);
				}
				catch (CreatioLoginException exc)
				{
					Logger.ErrorLog(Localize("InvalidLoadCurrentTemplateProperty"), exc.Message);
					MessageBox.Show(new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "ServerNotFound"),
						new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "LoginFault.Caption"),
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				catch (CreatioRequestException exc)
				{
					Logger.ErrorLog(Localize("InvalidLoadCurrentTemplateProperty"), exc.Message);
					MessageBox.Show(new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "ServerNotFound"),
						new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "ErrorMessage.Caption"),
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			#endregion
			#region Переход к первому полю после документа
			// Collapses the selection to the position just before the last character of the
			// content, which is the final paragraph mark, then calls GoTo on the content range.
			Range docRange = currentDocument.Content;
			currentDocument.Range(docRange.End - 1, docRange.End - 1).Select();
			docRange.GoTo(WdFindWrap.wdFindContinue);
			#endregion
		}

		/// <summary>
		/// Downloads the template of the given report into a file in the temp folder and opens that
		/// file in Word. Returns true once Documents.Open has been called, and false after logging
		/// or showing one of the caught errors. Other exceptions reach the caller.
		/// </summary>
		private async Task<bool> OpenSysModuleReportTemplate(WordReportSettingsDto sysModuleReport)
		{
			// FileUtilities.GetUniqueFileName derives the path from the temp folder, the report
			// caption and a .docx extension.
			object targetFileName = FileUtilities.GetUniqueFileName(Path.GetTempPath(), sysModuleReport.MainDataObjectSettings.Caption, ".docx");
			try
			{
				#region Сохранение файла шаблона во временную папку
				// The download stream and the local file are both disposed before Word opens the
				// file, so the file handle is already released.
				using (var templateStream = await Globals.ThisAddIn.CreatioConnection.GetReportTemplate(sysModuleReport.ReportId))
				{
					using (var localFile = File.Create(targetFileName.ToString()))
					{
						templateStream.CopyTo(localFile);
						localFile.Close();
					}
				}
				#endregion
				#region Открытие загруженного и сохраненного шаблона
				Documents wordDocuments = Globals.ThisAddIn.Application.Documents;
				// Documents.Open takes every argument as ref object, so each optional argument
				// gets its own Missing.Value variable, which leaves Word's default in place.
				object fileMissing = Missing.Value;
				object docType = Missing.Value;
				object confirmConversions = Missing.Value;
				object readOnly = Missing.Value;
				object isRevert = Missing.Value;
				object passwordDocument = Missing.Value;
				object passwordTemplate = Missing.Value;
				object format = Missing.Value;
				object encoding = Missing.Value;
				object visible = Missing.Value;
				object openAndRepair = Missing.Value;
				object documentDirection = Missing.Value;
				object noEncodingDialog = Missing.Value;
				object xmlTransform = Missing.Value;
				wordDocuments.Open(ref targetFileName, ref fileMissing, ref docType, ref confirmConversions, ref readOnly, ref isRevert, ref passwordDocument, ref passwordTemplate, ref format, ref encoding, ref visible, ref openAndRepair, ref documentDirection, ref noEncodingDialog, ref xmlTransform);
				#endregion
				// Task.FromResult only wraps the value, so awaiting it completes at once.
				return await Task.FromResult(true);
			}
			catch (UnauthorizedAccessException exc)
			{
				Logger.ErrorLog(Localize("UnauthorizedAccessException"), exc.Message);
				return await Task.FromResult(false);
			}
			catch (CreatioLoginException)
			{
				MessageBox.Show(new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "ServerNotFound"),
					new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "LoginFault.Caption"),
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return await Task.FromResult(false);
			}
			catch (CreatioRequestException)
			{
				MessageBox.Show(new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "ServerNotFound"),
					new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "ErrorMessage.Caption"),
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return await Task.FromResult(false);
			}
			catch (DirectoryNotFoundException exc)
			{
				Logger.ErrorLog(Localize("DirectoryNotFoundException"), exc.Message);
				return await Task.FromResult(false);
			}
			catch (IOException exc)
			{
				Logger.ErrorLog(Localize("IOException"), exc.Message);
				return await Task.FromResult(false);
			}
		}

		/// <summary>
		/// Lets the user pick a template, opens a downloaded copy of it and links the newly active
		/// document to that template. Nothing is linked when the dialog is cancelled, the settings
		/// are null or the download fails.
		/// </summary>
		private async void SelectTemplateButton_Click(object sender, RibbonControlEventArgs e)
		{
			TemplateLookupForm form = new TemplateLookupForm(CreatioConnection)
			{
				StartPosition = FormStartPosition.CenterParent
			};
			if (form.ShowDialog() == DialogResult.OK)
			{
				try
				{
					// The template chosen in the dialog is looked up on the server again to get
					// its report settings.
					var reportSettings = await Globals.ThisAddIn.CreatioConnection.GetReportSettings(form.TemplateId);
					if (reportSettings == null)
					{
						MessageBox.Show(new LocalizableString("Norlelia.Tools.MSWordReportDesigner",
							"QualeTorRibbon.InvalidLoadTemplate"),
							new LocalizableString("Norlelia.Tools.MSWordReportDesigner",
							"InformationMessage.Caption"),
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
					if (!await OpenSysModuleReportTemplate(reportSettings))
					{
						return;
					}
					#region Сохранение Id текущего шаблона
					Dictionary<string, Template> openDocuments = Globals.ThisAddIn.OpenDocuments;
					// Read after OpenSysModuleReportTemplate, so this is whichever document Word
					// made active after the Open call.
					Document currentDocument = Globals.ThisAddIn.Application.ActiveDocument;
					string activeDocumentId = currentDocument.FullName;
					// Must run before Caption is overwritten below, because it finds the pane by a
					// title built from the current Caption.
					RemoveFieldsTaskPane();
					openDocuments[activeDocumentId].Id = form.TemplateId;
					openDocuments[activeDocumentId].Caption = form.TemplateCaption;
					TemplateFieldsButton.Enabled = true;
					TemplateFieldsButton.Checked = true;
					SaveAndUploadButton.Enabled = true;
					// Stores the Id in the document so AuthorizatonButton_Click can re-link it
					// after a later sign-in; SetDocumentProperty also marks the document as
					// unsaved.
					SetDocumentProperty(_customPropertyName, openDocuments[activeDocumentId].Id.ToString());
					SetFieldsTaskPaneVisibility();
					#endregion
					#region Переход к первому полю после документа
					Range docRange = currentDocument.Content;
					currentDocument.Range(docRange.End - 1, docRange.End - 1).Select();
					docRange.GoTo(WdFindWrap.wdFindContinue);
					#endregion
					// The ribbon switches to this add-in's tab only when ApplyVersionFeatures is
					// set.
					if (Globals.ThisAddIn.ApplyVersionFeatures)
					{
						Globals.Ribbons.QualeTorRibbon.RibbonUI.ActivateTab("QualeTorTab");
					}
				}
				catch (CreatioLoginException exc)
				{
					Logger.ErrorLog(Localize("InvalidLoadCurrentTemplateProperty"), exc.Message);
					MessageBox.Show(new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "ServerNotFound"),
						new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "LoginFault.Caption"),
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				catch (CreatioRequestException exc)
				{
					Logger.ErrorLog(Localize("InvalidLoadCurrentTemplateProperty"), exc.Message);
					MessageBox.Show(new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "ServerNotFound"),
						new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "ErrorMessage.Caption"),
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void TemplateFieldsButton_Click(object sender, RibbonControlEventArgs e)
		{
			SetFieldsTaskPaneVisibility();
		}

		/// <summary>
		/// Scans the active document's custom properties for an exact name match and returns the
		/// first match as text, or null when none matches.
		/// </summary>
		private string ReadDocumentProperty(string propertyName)
		{
			foreach (DocumentProperty documentProperty in (DocumentProperties)Globals.ThisAddIn.Application.ActiveDocument.CustomDocumentProperties)
			{
				if (documentProperty.Name == propertyName)
				{
					return documentProperty.Value.ToString();
				}
			}
			return null;
		}

		/// <summary>
		/// Replaces the named custom property of the active document with a string property holding
		/// newValue. When the stored value already equals newValue, nothing is touched and the
		/// document's saved state is left as it was.
		/// </summary>
		private void SetDocumentProperty(string propertyName, string newValue)
		{
			string currentPropertyValue = ReadDocumentProperty(propertyName);
			if (currentPropertyValue == newValue)
			{
				return;
			}
			DocumentProperties customDocumentProperties = (DocumentProperties)Globals.ThisAddIn.Application.ActiveDocument.CustomDocumentProperties;
			if (!string.IsNullOrEmpty(currentPropertyValue))
			{
				// A non-empty current value means the property exists, so it is deleted first and
				// Add can then create it again with the new value.
				customDocumentProperties[propertyName].Delete();
			}
			customDocumentProperties.Add(propertyName, false, MsoDocProperties.msoPropertyTypeString, newValue, Missing.Value);
			// Marks the document as modified, so the property change is written on the next save.
			Globals.ThisAddIn.Application.ActiveDocument.Saved = false;
		}

		/// <summary>
		/// Toggles the fields pane of the active document, or creates one through
		/// AddCustomersTaskPane when no matching pane exists. A pane matches when its window shows
		/// the active document and its title equals the localized caption format filled with that
		/// document's template Caption. Any exception is logged and swallowed.
		/// </summary>
		private void SetFieldsTaskPaneVisibility()
		{
			try
			{
				bool isCustomTaskPaneCreated = false;
				var customTaskPanes = Globals.ThisAddIn.CustomTaskPanes;
				var openDocuments = Globals.ThisAddIn.OpenDocuments;
				var activeDocumentPath = Globals.ThisAddIn.Application.ActiveDocument.FullName;
				foreach (Microsoft.Office.Tools.CustomTaskPane panel in customTaskPanes)
				{
					if (panel.Window == null)
					{
						// A pane whose window is null clears the toggle state and is skipped.
						TemplateFieldsButton.Checked = false;
						continue;
					}
					Document docPanel = ((Window)panel.Window).Document;
					if (docPanel.FullName == activeDocumentPath)
					{
						string activeTemplateName = string.Format(new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "CustomTaskPanel.Caption").ToString(), openDocuments[activeDocumentPath].Caption);
						if (panel.Title == activeTemplateName)
						{
							// Flips visibility rather than setting it, so a call while the pane is
							// already shown hides it.
							panel.Visible = !panel.Visible;
							isCustomTaskPaneCreated = true;
							break;
						}
					}
				}
				if (!isCustomTaskPaneCreated)
				{
					Globals.ThisAddIn.AddCustomersTaskPane();
				}
			}
			catch (Exception exc)
			{
				Logger.ErrorLog(new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "CustomTaskPanel.OpenException"), exc.Message);
			}
		}

		/// <summary>
		/// Removes the first task pane of the active document whose title matches that document's
		/// current template Caption; all other panes stay.
		/// </summary>
		private void RemoveFieldsTaskPane()
		{
			#region Удаление ранее созданных панелей
			Microsoft.Office.Tools.CustomTaskPaneCollection customTaskPanes = Globals.ThisAddIn.CustomTaskPanes;
			Dictionary<string, Template> openDocuments = Globals.ThisAddIn.OpenDocuments;
			string activeDocumentPath = Globals.ThisAddIn.Application.ActiveDocument.FullName;
			for (int i = 0; i < customTaskPanes.Count; i++)
			{
				if (customTaskPanes[i].Window != null && ((Window)customTaskPanes[i].Window).Document.FullName == activeDocumentPath)
				{
					string activeTemplateName = string.Format(new LocalizableString("Norlelia.Tools.MSWordReportDesigner",
							"CustomTaskPanel.Caption").ToString(),
							openDocuments[activeDocumentPath].Caption);
					if (customTaskPanes[i].Title == activeTemplateName)
					{
						// The loop stops right after RemoveAt, so the shifted indices are never
						// used.
						customTaskPanes.RemoveAt(i);
						break;
					}
				}
			}
			#endregion
		}

		/// <summary>
		/// Returns the ribbon to the logged-out layout and drops all template links and task panes.
		/// </summary>
		private void Logout()
		{
			AuthorizatonButton.Visible = true;
			ExitButton.Visible = false;
			SelectTemplateButton.Enabled = false;
			TemplateFieldsButton.Enabled = false;
			SaveAndUploadButton.Enabled = false;
			// Runs before the templates are reset, because it matches the pane title against the
			// current Caption.
			RemoveFieldsTaskPane();
			#region Обнуление открытых документов
			Dictionary<string, Template> openDocuments = Globals.ThisAddIn.OpenDocuments;
			// A null connection is what UpdateQualeTorRibbon treats as logged out.
			Globals.ThisAddIn.CreatioConnection = null;
			var docPathKeys = openDocuments.Keys;
			// The keys stay and each value becomes a blank Template. Each ElementAt call walks the
			// keys afresh, so no enumerator is held across the assignment.
			for (int i = 0; i < docPathKeys.Count; i++)
			{
				openDocuments[docPathKeys.ElementAt(i)] = new Template();
			}
			#endregion
			#region Удаление панелей расположения полей объекта
			Microsoft.Office.Tools.CustomTaskPaneCollection customTaskPanes = Globals.ThisAddIn.CustomTaskPanes;
			// Walks backwards so removing one pane does not shift the indices still to be visited.
			for (int i = customTaskPanes.Count - 1; i >= 0; i--)
			{
				customTaskPanes.Remove(customTaskPanes[i]);
			}
			#endregion
		}

		private string Localize(string resource)
		{
			// The resource key is prefixed with the class name. For example, "ExitButton.Caption"
			// becomes "QualeTorRibbon.ExitButton.Caption".
			return new LocalizableString("Norlelia.Tools.MSWordReportDesigner", string.Format("{0}.{1}", GetType().Name, resource)).ToString();
		}

		/// <summary>
		/// Sets every ribbon label from the localized resources, using keys of the form
		/// "&lt;control&gt;.Caption" that Localize prefixes with the class name.
		/// </summary>
		private void LocalizeForm()
		{
			Func<string, string> localize = (resource) =>
			{
				return Localize(resource);
			};
			QualeTorTab.Label = localize("QualeTorTab.Caption");
			QualeTorGroup.Label = localize("QualeTorGroup.Caption");
			AuthorizatonButton.Label = localize("AuthorizatonButton.Caption");
			ExitButton.Label = localize("ExitButton.Caption");
			SelectTemplateButton.Label = localize("SelectTemplateButton.Caption");
			SaveAndUploadButton.Label = localize("SaveAndUploadButton.Caption");
			TemplateFieldsButton.Label = localize("TemplateFieldsButton.Caption");
		}

		/// <summary>
		/// Сохранение и выгрузить
		/// </summary>
		private async void SaveAndUploadButton_Click(object sender, RibbonControlEventArgs e)
		{
			#region Check for the identifier of this doc
			// Uploads the active document to its linked report, or to a report the user picks when
			// none is found for the stored Id. The active document must already be a key in
			// OpenDocuments.
			var documents = Globals.ThisAddIn.OpenDocuments;
			string activeDocumentPath = Globals.ThisAddIn.Application.ActiveDocument.FullName;
			Guid currentTemplateId = documents[activeDocumentPath].Id;
			#endregion
			// Stays disabled while the awaits run, so a second click cannot start another upload;
			// the finally block enables it again on every exit, early returns included.
			SaveAndUploadButton.Enabled = false;
			try
			{
				WordReportSettingsDto reportSettings = await Globals.ThisAddIn.CreatioConnection.GetReportSettings(currentTemplateId);
				// When no settings come back for the stored Id, the user picks a template. That
				// choice is used only for this upload; the document's entry and custom property
				// are left unchanged.
				if (reportSettings == null)
				{
					TemplateLookupForm form = new TemplateLookupForm(CreatioConnection)
					{
						StartPosition = FormStartPosition.CenterParent
					};
					if (form.ShowDialog() == DialogResult.OK)
					{
						reportSettings = await Globals.ThisAddIn.CreatioConnection.GetReportSettings(form.TemplateId);
						if (reportSettings == null)
						{
							MessageBox.Show(new LocalizableString("Norlelia.Tools.MSWordReportDesigner",
								"QualeTorRibbon.InvalidLoadTemplate"),
								new LocalizableString("Norlelia.Tools.MSWordReportDesigner",
								"InformationMessage.Caption"),
								MessageBoxButtons.OK, MessageBoxIcon.Error);
							return;
						}
					}
					else
					{
						return;
					}
				}
				#region Сохранение Файла
				// IsQualeTorSaving is true only for the duration of this Save call.
				Globals.ThisAddIn.IsQualeTorSaving = true;
				Globals.ThisAddIn.Application.ActiveDocument.Save();
				Globals.ThisAddIn.IsQualeTorSaving = false;
				#endregion
				#region Вывод результата
				// The file is read after saving, so the uploaded bytes match what Word just wrote;
				// FileShare.ReadWrite is needed because Word still holds the file open.
				using (FileStream sysModuleReport = new FileStream(Globals.ThisAddIn.Application.ActiveDocument.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					var result = await Globals.ThisAddIn.CreatioConnection.SaveReportTemplate(reportSettings.ReportId, sysModuleReport);
					if (result.Success)
					{
						MessageBox.Show(new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "SuccessSaved"),
							new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "MessageBox.Title"),
							MessageBoxButtons.OK, MessageBoxIcon.Information);
						return;
					}
					Logger.ErrorLog(Localize("InvalidSaveTemplate"), result.ErrorMessage);
					MessageBox.Show(Localize("InvalidSaveTemplate"),
						new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "ErrorMessage.Caption"),
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				#endregion
			}
			catch (CreatioLoginException exc)
			{
				Logger.ErrorLog(Localize("InvalidSaveTemplate"), exc.Message);
				MessageBox.Show(new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "ServerNotFound"),
					new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "LoginFault.Caption"),
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (CreatioRequestException exc)
			{
				Logger.ErrorLog(Localize("InvalidSaveTemplate"), exc.Message);
				MessageBox.Show(new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "ServerNotFound"),
					new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "ErrorMessage.Caption"),
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (CreatioFileSizeException exc)
			{
				// The localized message is a format string that the exception message fills in.
				var errorMessage = string.Format(new LocalizableString("Norlelia.Tools.MSWordReportDesigner",
					"FileMaxSizeErrorMessage").ToString(),exc.Message);
				Logger.ErrorLog(Localize("InvalidSaveTemplate"), errorMessage);
				MessageBox.Show(errorMessage,
					new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "MessageBox.Title"),
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				SaveAndUploadButton.Enabled = true;
			}
		}

		#endregion

		/// <summary>
		/// True only when the user confirms the login form with OK; any other result keeps
		/// AuthorizatonButton_Click from switching to the logged-in layout.
		/// </summary>
		internal static bool Login(ICreatioConnection creatioConnection)
		{
			return creatioConnection.ShowLoginForm() == DialogResult.OK;
		}

		/// <summary>
		/// Recomputes the button state from the shared connection and the active document. The
		/// template buttons are enabled only when the active document has an entry with a non-empty
		/// Id.
		/// </summary>
		internal void UpdateQualeTorRibbon()
		{
			if (Globals.ThisAddIn.CreatioConnection == null)
			{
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
			var openDocuments = Globals.ThisAddIn.OpenDocuments;
			var activeDocument = Globals.ThisAddIn.Application.ActiveDocument.FullName;
			if (!openDocuments.ContainsKey(activeDocument))
			{
				TemplateFieldsButton.Enabled = false;
				SaveAndUploadButton.Enabled = false;
				return;
			}
			if (GuidUtilities.IsEmpty(openDocuments[activeDocument].Id))
			{
				TemplateFieldsButton.Enabled = false;
				SaveAndUploadButton.Enabled = false;
				return;
			}
			TemplateFieldsButton.Enabled = true;
			SaveAndUploadButton.Enabled = true;
			// Only the toggle's Checked value is synced here; if no pane matches, the toggle keeps
			// its previous value.
			foreach (Microsoft.Office.Tools.CustomTaskPane customTaskPanel in Globals.ThisAddIn.CustomTaskPanes)
			{
				if (customTaskPanel.Window != null)
				{
					if (((Window)customTaskPanel.Window).Document.FullName == activeDocument)
					{
						string templateName = string.Format(new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "CustomTaskPanel.Caption").ToString(), openDocuments[activeDocument].Caption);
						if (customTaskPanel.Title == templateName)
						{
							TemplateFieldsButton.Checked = customTaskPanel.Visible;
						}
					}
				}
			}
		}

		public QualeTorRibbon()
			: base(Globals.Factory.GetRibbonFactory())
		{
			InitializeComponent();
		}

		/// <summary>
		/// Designer components are disposed only when disposing is true, that is, when called from
		/// Dispose rather than from a finalizer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls and wires their Click handlers; the labels are placeholders that
		/// LocalizeForm replaces on Load. At first only AuthorizatonButton can be used: ExitButton
		/// is hidden and the other three buttons are disabled.
		/// </summary>
		private void InitializeComponent()
		{
			QualeTorTab = this.Factory.CreateRibbonTab();
			QualeTorGroup = this.Factory.CreateRibbonGroup();
			AuthorizatonButton = this.Factory.CreateRibbonButton();
			ExitButton = this.Factory.CreateRibbonButton();
			SelectTemplateButton = this.Factory.CreateRibbonButton();
			SaveAndUploadButton = this.Factory.CreateRibbonButton();
			TemplateFieldsButton = this.Factory.CreateRibbonToggleButton();
			QualeTorTab.SuspendLayout();
			QualeTorGroup.SuspendLayout();
			this.SuspendLayout();
			// QualeTorTab
			QualeTorTab.Groups.Add(QualeTorGroup);
			QualeTorTab.Label = "QualeTorTab";
			QualeTorTab.Name = "QualeTorTab";
			// QualeTorGroup
			QualeTorGroup.Items.Add(AuthorizatonButton);
			QualeTorGroup.Items.Add(ExitButton);
			QualeTorGroup.Items.Add(SelectTemplateButton);
			QualeTorGroup.Items.Add(SaveAndUploadButton);
			QualeTorGroup.Items.Add(TemplateFieldsButton);
			QualeTorGroup.Label = "QualeTorGroup";
			QualeTorGroup.Name = "QualeTorGroup";
			// AuthorizatonButton
			AuthorizatonButton.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
			AuthorizatonButton.Image = Properties.Resources.favicon;
			AuthorizatonButton.Label = "AuthorizatonButton";
			AuthorizatonButton.Name = "AuthorizatonButton";
			AuthorizatonButton.OfficeImageId = "BlankPageInsert";
			AuthorizatonButton.ShowImage = true;
			AuthorizatonButton.Tag = "";
			AuthorizatonButton.Click += new RibbonControlEventHandler(AuthorizatonButton_Click);
			// ExitButton
			ExitButton.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
			ExitButton.Image = Properties.Resources.Exit;
			ExitButton.Label = "ExitButton";
			ExitButton.Name = "ExitButton";
			ExitButton.OfficeImageId = "BlankPageInsert";
			ExitButton.ShowImage = true;
			ExitButton.Visible = false;
			ExitButton.Click += new RibbonControlEventHandler(ExitButton_Click);
			// SelectTemplateButton
			SelectTemplateButton.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
			SelectTemplateButton.Enabled = false;
			SelectTemplateButton.Image = Properties.Resources.SelectReport;
			SelectTemplateButton.Label = "SelectTemplateButton";
			SelectTemplateButton.Name = "SelectTemplateButton";
			SelectTemplateButton.OfficeImageId = "BlankPageInsert";
			SelectTemplateButton.ShowImage = true;
			SelectTemplateButton.Click += new RibbonControlEventHandler(SelectTemplateButton_Click);
			// SaveAndUploadButton
			SaveAndUploadButton.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
			SaveAndUploadButton.Enabled = false;
			SaveAndUploadButton.Image = Properties.Resources.Save;
			SaveAndUploadButton.Label = "SaveAndUploadButton";
			SaveAndUploadButton.Name = "SaveAndUploadButton";
			SaveAndUploadButton.OfficeImageId = "BlankPageInsert";
			SaveAndUploadButton.ShowImage = true;
			SaveAndUploadButton.Click += new RibbonControlEventHandler(SaveAndUploadButton_Click);
			// TemplateFieldsButton
			TemplateFieldsButton.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
			TemplateFieldsButton.Enabled = false;
			TemplateFieldsButton.Image = Properties.Resources.ReportData;
			TemplateFieldsButton.Label = "TemplateFieldsButton";
			TemplateFieldsButton.Name = "TemplateFieldsButton";
			TemplateFieldsButton.OfficeImageId = "BlankPageInsert";
			TemplateFieldsButton.ShowImage = true;
			TemplateFieldsButton.Click += new RibbonControlEventHandler(TemplateFieldsButton_Click);
			// QualeTorRibbon
			this.Name = "QualeTorRibbon";
			this.RibbonType = "Microsoft.Word.Document";
			this.Tabs.Add(QualeTorTab);
			this.Load += new RibbonUIEventHandler(QualeTorRibbon_Load);
			QualeTorTab.ResumeLayout(false);
			QualeTorTab.PerformLayout();
			QualeTorGroup.ResumeLayout(false);
			QualeTorGroup.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
