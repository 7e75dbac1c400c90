namespace Norlelia.Tools.MSWordReportDesigner
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using Microsoft.Office.Interop.Word;
	using Microsoft.Office.Tools;
	using Microsoft.Office.Tools.Ribbon;
	using Norlelia.Common;
	using Norlelia.Tools.MSWordReportDesigner.QualeTorServiceReference;
	using Template = Norlelia.Tools.MSWordReportDesigner.Common.Template;

	/// <summary>
	/// The Word add-in: the documents it knows, the server connection of the signed-in user and the
	/// report fields task panes.
	/// </summary>
	public partial class ThisAddIn
	{
		#region Fields: Private

		private readonly Dictionary<string, Template> _openDocuments = new Dictionary<string, Template>();

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Created by the host for its application; the add-in starts when the host raises
		/// <see cref="Startup"/>.
		/// </summary>
		public ThisAddIn(Application application) {
			Application = application;
			CustomTaskPanes = new CustomTaskPaneCollection(() => Application.ActiveWindow);
			Globals.ThisAddIn = this;
			Globals.Factory = new Factory();
			Globals.Ribbons = new ThisRibbonCollection(Globals.Factory.GetRibbonFactory());
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The Word application hosting the add-in.
		/// </summary>
		public Application Application { get; private set; }

		/// <summary>
		/// Templates bound to the open documents, by document full name.
		/// </summary>
		public Dictionary<string, Template> OpenDocuments {
			get { return _openDocuments; }
		}

		/// <summary>
		/// The data service context of the signed-in user; null when signed out.
		/// </summary>
		public ReportConnection ReportConnection { get; set; }

		/// <summary>
		/// Set while the ribbon saves the document for uploading.
		/// </summary>
		public bool IsQualeTorSaving { get; set; }

		/// <summary>
		/// True on Word versions that have custom undo records and ribbon tab activation (2010 and
		/// later).
		/// </summary>
		public bool ApplyVersionFeatures {
			get {
				double version;
				return double.TryParse(Application.Version, NumberStyles.Float, CultureInfo.InvariantCulture, out version)
					&& version >= 14;
			}
		}

		/// <summary>
		/// The add-in's task panes.
		/// </summary>
		public CustomTaskPaneCollection CustomTaskPanes { get; private set; }

		#endregion

		#region Events: Public

		public event EventHandler Startup;

		public event EventHandler Shutdown;

		#endregion

		#region Methods: Private

		private void ThisAddIn_Startup(object sender, EventArgs e) {
			Application.DocumentChange += Application_DocumentChange;
			RegisterActiveDocument();
		}

		private void ThisAddIn_Shutdown(object sender, EventArgs e) {
			Application.DocumentChange -= Application_DocumentChange;
			CustomTaskPanes.Dispose();
		}

		/// <summary>
		/// A document the add-in has not seen yet starts without a template.
		/// </summary>
		private void RegisterActiveDocument() {
			Document document = Application.ActiveDocument;
			if (document != null && !_openDocuments.ContainsKey(document.FullName)) {
				_openDocuments.Add(document.FullName, new Template());
			}
		}

		private void Application_DocumentChange() {
			RegisterActiveDocument();
			if (Application.ActiveDocument != null) {
				Globals.Ribbons.QualeTorRibbon.UpdateQualeTorRibbon();
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Adds and shows the report fields pane of the active document's template.
		/// </summary>
		public void AddCustomersTaskPane() {
			string documentName = Application.ActiveDocument.FullName;
			string title = string.Format(new LocalizableString("Norlelia.Tools.MSWordReportDesigner",
				"CustomTaskPanel.Caption"), _openDocuments[documentName].Caption);
			CustomTaskPane taskPane = CustomTaskPanes.Add(new ReportFieldsTaskPane(), title);
			taskPane.Width = 260;
			taskPane.Visible = true;
		}

		/// <summary>
		/// The add-in's ribbons, which the host shows.
		/// </summary>
		public RibbonBase[] CreateRibbonObjects() {
			return new RibbonBase[] { Globals.Ribbons.QualeTorRibbon };
		}

		/// <summary>
		/// Raised by the host once the add-in is loaded.
		/// </summary>
		public void OnStartup() {
			ThisAddIn_Startup(this, EventArgs.Empty);
			if (Startup != null) {
				Startup(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raised by the host before the add-in is unloaded.
		/// </summary>
		public void OnShutdown() {
			if (Shutdown != null) {
				Shutdown(this, EventArgs.Empty);
			}
			ThisAddIn_Shutdown(this, EventArgs.Empty);
		}

		#endregion
	}
}
