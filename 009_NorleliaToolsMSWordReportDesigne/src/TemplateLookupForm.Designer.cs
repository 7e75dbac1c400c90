namespace Norlelia.Tools.MSWordReportDesigner
{
	partial class TemplateLookupForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.TemplateDataGridView = new System.Windows.Forms.DataGridView();
			this.OKButton = new System.Windows.Forms.Button();
			this.ExitButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.TemplateDataGridView)).BeginInit();
			this.SuspendLayout();

			this.TemplateDataGridView.AllowUserToAddRows = false;
			this.TemplateDataGridView.AllowUserToDeleteRows = false;
			this.TemplateDataGridView.AllowUserToResizeRows = false;
			this.TemplateDataGridView.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.TemplateDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.TemplateDataGridView.BackgroundColor = System.Drawing.Color.White;
			this.TemplateDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.TemplateDataGridView.ColumnHeadersVisible = false;
			this.TemplateDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.TemplateDataGridView.GridColor = System.Drawing.Color.White;
			this.TemplateDataGridView.Location = new System.Drawing.Point(12, 6);
			this.TemplateDataGridView.MultiSelect = false;
			this.TemplateDataGridView.Name = "TemplateDataGridView";
			this.TemplateDataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
			this.TemplateDataGridView.RowHeadersVisible = false;
			this.TemplateDataGridView.Size = new System.Drawing.Size(236, 383);
			this.TemplateDataGridView.TabIndex = 0;
			this.TemplateDataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.TemplateDataGridView_CellFormatting);
			this.TemplateDataGridView.DoubleClick += new System.EventHandler(this.TemplateDataGridView_DoubleClick);

			this.OKButton.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.OKButton.Location = new System.Drawing.Point(62, 395);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(90, 23);
			this.OKButton.TabIndex = 1;
			this.OKButton.Text = "OKButton";
			this.OKButton.UseVisualStyleBackColor = true;
			this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
			
			this.ExitButton.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.ExitButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ExitButton.Location = new System.Drawing.Point(158, 395);
			this.ExitButton.Name = "ExitButton";
			this.ExitButton.Size = new System.Drawing.Size(90, 23);
			this.ExitButton.TabIndex = 2;
			this.ExitButton.Text = "ExitButton";
			this.ExitButton.UseVisualStyleBackColor = true;

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(260, 430);
			this.Controls.Add(this.ExitButton);
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.TemplateDataGridView);
		  this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TemplateLookupForm";
			this.Text = "TemplateLookupForm";
		  this.Load += new System.EventHandler(this.TemplateLookupForm_Load);
		  this.Shown += new System.EventHandler(this.TemplateLookupForm_Shown);
		  this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TemplateLookupForm_KeyDown);
			((System.ComponentModel.ISupportInitialize)(this.TemplateDataGridView)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.DataGridView TemplateDataGridView;
		private System.Windows.Forms.Button OKButton;

	  private System.Windows.Forms.Button ExitButton;
	}
}
