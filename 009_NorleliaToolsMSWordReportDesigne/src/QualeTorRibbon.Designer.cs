#region

using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;

#endregion

namespace Norlelia.Tools.MSWordReportDesigner
{
	#region Class: QualeTorRibbon

	partial class QualeTorRibbon : RibbonBase
	{
		#region Constructors: Public

		public QualeTorRibbon()
			: base(Globals.Factory.GetRibbonFactory()) {
			InitializeComponent();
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

		#region Methods: Private

		private void InitializeComponent() {
			QualeTorTab = Factory.CreateRibbonTab();
			QualeTorGroup = Factory.CreateRibbonGroup();
			AuthorizatonButton = Factory.CreateRibbonButton();
			ExitButton = Factory.CreateRibbonButton();
			SelectTemplateButton = Factory.CreateRibbonButton();
			SaveAndUploadButton = Factory.CreateRibbonButton();
			TemplateFieldsButton = Factory.CreateRibbonToggleButton();
			QualeTorTab.SuspendLayout();
			QualeTorGroup.SuspendLayout();
			SuspendLayout();
			// 
			// QualeTorTab
			// 
			QualeTorTab.Groups.Add(QualeTorGroup);
			QualeTorTab.Label = "QualeTorTab";
			QualeTorTab.Name = "QualeTorTab";
			// 
			// QualeTorGroup
			// 
			QualeTorGroup.Items.Add(AuthorizatonButton);
			QualeTorGroup.Items.Add(ExitButton);
			QualeTorGroup.Items.Add(SelectTemplateButton);
			QualeTorGroup.Items.Add(SaveAndUploadButton);
			QualeTorGroup.Items.Add(TemplateFieldsButton);
			QualeTorGroup.Label = "QualeTorGroup";
			QualeTorGroup.Name = "QualeTorGroup";
			// 
			// AuthorizatonButton
			// 
			AuthorizatonButton.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
			AuthorizatonButton.Image = Properties.Resources.favicon;
			AuthorizatonButton.Label = "AuthorizatonButton";
			AuthorizatonButton.Name = "AuthorizatonButton";
			AuthorizatonButton.OfficeImageId = "BlankPageInsert";
			AuthorizatonButton.ShowImage = true;
			AuthorizatonButton.Tag = "";
			AuthorizatonButton.Click += AuthorizatonButton_Click;
			// 
			// ExitButton
			// 
			ExitButton.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
			ExitButton.Label = "ExitButton";
			ExitButton.Name = "ExitButton";
			ExitButton.OfficeImageId = "BlankPageInsert";
			ExitButton.ShowImage = true;
			ExitButton.Visible = false;
			ExitButton.Click += ExitButton_Click;
			// 
			// SelectTemplateButton
			// 
			SelectTemplateButton.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
			SelectTemplateButton.Enabled = false;
			SelectTemplateButton.Label = "SelectTemplateButton";
			SelectTemplateButton.Name = "SelectTemplateButton";
			SelectTemplateButton.OfficeImageId = "BlankPageInsert";
			SelectTemplateButton.ShowImage = true;
			SelectTemplateButton.Click += SelectTemplateButton_Click;
			// 
			// SaveAndUploadButton
			// 
			SaveAndUploadButton.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
			SaveAndUploadButton.Enabled = false;
			SaveAndUploadButton.Label = "SaveAndUploadButton";
			SaveAndUploadButton.Name = "SaveAndUploadButton";
			SaveAndUploadButton.OfficeImageId = "BlankPageInsert";
			SaveAndUploadButton.ShowImage = true;
			SaveAndUploadButton.Click += SaveAndUploadButton_Click;
			// 
			// TemplateFieldsButton
			// 
			TemplateFieldsButton.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
			TemplateFieldsButton.Enabled = false;
			TemplateFieldsButton.Label = "TemplateFieldsButton";
			TemplateFieldsButton.Name = "TemplateFieldsButton";
			TemplateFieldsButton.OfficeImageId = "BlankPageInsert";
			TemplateFieldsButton.ShowImage = true;
			TemplateFieldsButton.Click += TemplateFieldsButton_Click;
			// 
			// QualeTorRibbon
			// 
			Name = "QualeTorRibbon";
			RibbonType = "Microsoft.Word.Document";
			Tabs.Add(QualeTorTab);
			Load += QualeTorRibbon_Load;
			QualeTorTab.ResumeLayout(false);
			QualeTorTab.PerformLayout();
			QualeTorGroup.ResumeLayout(false);
			QualeTorGroup.PerformLayout();
			ResumeLayout(false);
		}

		#endregion
	}

	#endregion
}
