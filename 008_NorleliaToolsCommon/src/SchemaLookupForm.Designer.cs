namespace Norlelia.Tools.Common
{
	#region Using Directives

	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using DevExpress.XtraEditors;
	using Norlelia.Common;
	using Norlelia.Core.ServiceModelContract;

	#endregion

	public partial class SchemaLookupForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SchemaLookupForm));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.ToolPanel = new System.Windows.Forms.Panel();
			this.CancelSelectButton = new DevExpress.XtraEditors.SimpleButton();
			this.OkButton = new DevExpress.XtraEditors.SimpleButton();
			this.SchemaLookupControl = new Norlelia.Tools.Common.SchemaLookupControl();
			((System.ComponentModel.ISupportInitialize)(this.ImageCollection)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			this.ToolPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// ImageCollection
			// 
			this.ImageCollection.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("ImageCollection.ImageStream")));
			this.ImageCollection.Images.SetKeyName(0, "solutionexplorermodule-entityschemamanager.png");
			this.ImageCollection.Images.SetKeyName(1, "entityschemadesigner-lookupcolumn.png");
			// 
			// defaultLookAndFeel1
			// 
			this.defaultLookAndFeel1.LookAndFeel.SkinName = "Blue";
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.ToolPanel, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.SchemaLookupControl, 0, 0);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(452, 366);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// ToolPanel
			// 
			this.ToolPanel.Controls.Add(this.CancelSelectButton);
			this.ToolPanel.Controls.Add(this.OkButton);
			this.ToolPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ToolPanel.Location = new System.Drawing.Point(0, 332);
			this.ToolPanel.Margin = new System.Windows.Forms.Padding(0);
			this.ToolPanel.Name = "ToolPanel";
			this.ToolPanel.Size = new System.Drawing.Size(452, 34);
			this.ToolPanel.TabIndex = 4;
			// 
			// CancelSelectButton
			// 
			this.CancelSelectButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.CancelSelectButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelSelectButton.Location = new System.Drawing.Point(365, 3);
			this.CancelSelectButton.Name = "CancelSelectButton";
			this.CancelSelectButton.Size = new System.Drawing.Size(75, 23);
			this.CancelSelectButton.TabIndex = 30;
			this.CancelSelectButton.Text = "CancelButton";
			// 
			// OkButton
			// 
			this.OkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OkButton.Location = new System.Drawing.Point(284, 3);
			this.OkButton.Name = "OkButton";
			this.OkButton.Size = new System.Drawing.Size(75, 23);
			this.OkButton.TabIndex = 20;
			this.OkButton.Text = "OkButton";
			this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
			// 
			// SchemaLookupControl
			// 
			this.SchemaLookupControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SchemaLookupControl.Location = new System.Drawing.Point(3, 3);
			this.SchemaLookupControl.Name = "SchemaLookupControl";
			this.SchemaLookupControl.Size = new System.Drawing.Size(446, 326);
			this.SchemaLookupControl.TabIndex = 10;
			// 
			// SchemaLookupForm
			// 
			this.AcceptButton = this.OkButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelSelectButton;
			this.ClientSize = new System.Drawing.Size(452, 366);
			this.Controls.Add(this.tableLayoutPanel1);
			this.MinimumSize = new System.Drawing.Size(460, 400);
			this.Name = "SchemaLookupForm";
			this.Text = "SelectSchema";
			this.Load += new System.EventHandler(this.SelectSchema_Load);
			this.Shown += new System.EventHandler(this.SchemaLookupForm_Shown);
			((System.ComponentModel.ISupportInitialize)(this.ImageCollection)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.ToolPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		#region Fields: Private

		private DataItem _selectedSchema;

		private System.ComponentModel.IContainer components;

		#endregion

		#region Controls: Private

		private TableLayoutPanel tableLayoutPanel1;

	    private SchemaLookupControl SchemaLookupControl;
    
		private SimpleButton CancelSelectButton;
    
		private SimpleButton OkButton;

	    public Panel ToolPanel;

		#endregion
	}
}
