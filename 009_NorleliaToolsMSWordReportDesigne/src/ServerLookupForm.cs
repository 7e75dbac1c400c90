/*
 * Shows a dialog for choosing, adding, editing and removing server entries held in a ServerList,
 * and records the chosen entry's name on the connection's user. When the form is shown, the grid
 * gets two columns bound to Name and Address, is bound to the list, and selects the row matching
 * the user's remembered server name. Add, edit and remove go through EditServer and
 * ServerListChanged, which rebinds the grid and toggles the edit and remove buttons. Double-click,
 * Enter or the save button runs OKClick, which saves the list and the selected row's Name before
 * the dialog closes with OK.
 */
using System;
using System.Windows.Forms;
using Norlelia.Common;

namespace Norlelia.Tools.MSWordReportDesigner {
	// Окно выбора соединения.
	public class ServerLookupForm: BaseForm {
		#region Fields: Private

		private Norlelia.Tools.MSWordReportDesigner.Common.ServerList
			_serverSettingsList;

		#endregion

		#region Constructors: Internal

		/// <summary>
		/// Only builds the controls; no server list is assigned, and the Shown handler reads both
		/// the list and ServiceModelConnection.
		/// </summary>
		internal ServerLookupForm() : base() {
			this.InitializeComponent();
		}

		#endregion

		#region Constructors: Public

		public ServerLookupForm(Authorization.IServiceModelConnection
			serviceModuleConnection, Common.ServerList serverSettingsList) :
			base(serviceModuleConnection) {
			this.InitializeComponent();
			this._serverSettingsList = serverSettingsList;
		}
		#endregion

		#region Properties: Private

		private Norlelia.Tools.MSWordReportDesigner.Common.ServerList
			ServerSettingsList {
			get { return this._serverSettingsList; }
			set { this._serverSettingsList = value; }}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Prefills the edit dialog from serverSettings and, on OK, writes name and address back
		/// into that same object, then rebinds the grid. Returns false on cancel and leaves the
		/// object unchanged.
		/// </summary>
		private bool EditServer(Common.Server serverSettings) {
			ServerEditForm serverEditForm = new ServerEditForm();
			serverEditForm.ServerName = serverSettings.Name;
			serverEditForm.ServerAddress = serverSettings.Address;
			serverEditForm.StartPosition = FormStartPosition.CenterParent;
			if (serverEditForm.ShowDialog() == DialogResult.OK) {
				serverSettings.Name = serverEditForm.ServerName;
				serverSettings.Address = serverEditForm.ServerAddress;
				// Keeps the user's remembered name in step with the renamed entry; it is persisted
				// only by User.Save in OKClick.
				ServiceModelConnection.User.ServerName = serverEditForm.ServerName;
				this.ServerListChanged();
				return true;
			}
			return false;
		}

		private void ServerLookupForm_Load(object sender, EventArgs e) {
			this.LocalizeForm();
		}

		private void ServerLookupForm_Shown(object sender, EventArgs e) {
			this.ServerGridControl.Focus();
			// Turned off before ServerListChanged binds the list, so only the two columns added
			// below are shown.
			this.ServerGridControl.AutoGenerateColumns = false;
			Func<string, string> getL18n = (resource) => {
				return new LocalizableString("Norlelia.Tools.MSWordReportDesigner",
					"ServerLookupForm." + resource).ToString();
			};
			DataGridViewTextBoxColumn nameColumn = new DataGridViewTextBoxColumn();
			nameColumn.DataPropertyName = "Name";
			nameColumn.Name = "Name";
			nameColumn.HeaderText = getL18n("ServerNameColumn.Caption");
			DataGridViewTextBoxColumn addressColumn = new DataGridViewTextBoxColumn();
			addressColumn.DataPropertyName = "Address";
			addressColumn.Name = "Address";
			addressColumn.HeaderText = getL18n("ServerAddressColumn.Caption");
			this.ServerGridControl.Columns.Add(nameColumn);
			this.ServerGridControl.Columns.Add(addressColumn);
			string selectedServerName = this.ServiceModelConnection.User.ServerName;
			this.ServerListChanged();
			for (int index = 0; index < this.ServerSettingsList.Count; index ++) {
				// The row of the user's remembered server name, if any, is made current and
				// selected.
				if (this.ServerSettingsList[index].Name.Equals(selectedServerName)) {
					this.ServerGridControl.ClearSelection();
					this.ServerGridControl.CurrentCell = this.ServerGridControl.Rows[index].Cells[0];
					this.ServerGridControl.Rows[index].Selected = true;
					break;
				}
			}
			// Save, edit and remove are enabled together only when some row ended up selected.
			this.EnablingButtons(this.ServerGridControl.SelectedRows.Count > 0);
		}

		private void ServerGridView_DoubleClick(object sender, EventArgs e) {
			// OKClick runs before DialogResult is set, so the list and user are saved before the
			// modal dialog closes.
			if (this.ServerGridControl.SelectedRows.Count > 0) {
				this.OKClick();
				this.DialogResult = DialogResult.OK;
			}
		}

		/// <summary>
		/// Saves the whole list first, then stores the selected row's Name cell on the user.
		/// SelectedRows[0] needs at least one selected row, which the double-click and Enter
		/// handlers check and the save button relies on being disabled otherwise.
		/// </summary>
		private void OKClick() {
			this.ServerSettingsList.SaveConfig();
			DataGridViewRow selectedRow = this.ServerGridControl.SelectedRows[0];
			if (selectedRow != null) {
				this.ServiceModelConnection.User.ServerName =
					selectedRow.Cells["Name"].Value.ToString();
				this.ServiceModelConnection.User.Save();
			}
		}

		private void EditSelectedServer() {
			// Uses the current row, not the selection, and uses its grid index as the list index.
			DataGridViewRow selectedRow = this.ServerGridControl.CurrentRow;
			if (selectedRow != null) {
				this.EditServer(this.ServerSettingsList[selectedRow.Index]);
			}
		}

		/// <summary>
		/// Assigns DataSource again on each change to refresh the grid. For example, removing the
		/// only entry leaves Count at 0 and disables edit and remove, while the save button is left
		/// as it is.
		/// </summary>
		private void ServerListChanged() {
			this.ServerGridControl.DataSource = this.ServerSettingsList;
			this.ServerGridControl.Refresh();
			if (this.ServerSettingsList.Count == 0) {
				this.EditServerButton.Enabled = false;
				this.RemoveServerButton.Enabled = false;
			} else {
				this.EditServerButton.Enabled = true;
				this.RemoveServerButton.Enabled = true;
			}
		}

		private void AddServerButton_Click(object sender, EventArgs e) {
			// The new entry is added to the list only if the edit dialog returns OK, and the last
			// grid row is then selected.
			Common.Server serverSettings = new Common.Server();
			if (this.EditServer(serverSettings)) {
				this.ServerSettingsList.Add(serverSettings);
				this.ServerGridControl.ClearSelection();
				this.ServerGridControl.Rows[this.ServerGridControl.Rows.Count - 1].
					Selected = true;
				this.EnablingButtons(true);
			}
		}

		private void EditServerButton_Click(object sender, EventArgs e) {
			this.EditSelectedServer();
		}

		private void RemoveServerButton_Click(object sender, EventArgs e) {
			DialogResult result = MessageBox.Show(
				new LocalizableString("Norlelia.Tools.MSWordReportDesigner",
				"RemoveButton.MessageText").ToString(),
				new LocalizableString("Norlelia.Tools.MSWordReportDesigner",
				"RemoveButton.MessageCaption").ToString(),
				MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			// After removal the last remaining row is selected. With three entries, removing one
			// leaves two rows and selects row 1.
			if (result == DialogResult.Yes) {
				DataGridViewRow selectedRow = this.ServerGridControl.CurrentRow;
				if (selectedRow != null) {
					this.ServerSettingsList.RemoveAt(selectedRow.Index);
					this.ServerListChanged();
					if (this.ServerGridControl.Rows.Count > 0) {
						this.ServerGridControl.Rows[this.ServerGridControl.Rows.Count - 1].
							Selected = true;
					}
					this.EnablingButtons(this.ServerGridControl.SelectedRows.Count > 0);
				}
			}
		}

		private void SaveBatton_Click(object sender, EventArgs e) {
			this.OKClick();
		}

		/// <summary>
		/// One flag drives save, edit and remove together.
		/// </summary>
		private void EnablingButtons(bool isServierGridFilled) {
			this.SaveBatton.Enabled = isServierGridFilled;
			this.EditServerButton.Enabled = isServierGridFilled;
			this.RemoveServerButton.Enabled = isServierGridFilled;
		}

		private void ServerLookupForm_KeyDown(object sender, KeyEventArgs e) {
			// KeyPreview is set in the designer, so the form sees Enter before the grid. e.Handled
			// stops the grid from also handling the key.
			if (e.KeyData == Keys.Enter) {
				if (this.ServerGridControl.SelectedRows.Count > 0) {
					this.DialogResult = DialogResult.OK;
					this.OKClick();
					e.Handled = true;
				}
			} else if (e.KeyData == Keys.Escape) {
				// Escape closes without saving the list or the user.
				this.DialogResult = DialogResult.Cancel;
				this.Close();
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Called from Load. It replaces the designer placeholder captions with resources under the
		/// "ServerLookupForm." prefix.
		/// </summary>
		protected override void LocalizeForm() {
			base.LocalizeForm();
			Func<string, string> getL18n = (resource) => {
				return new LocalizableString("Norlelia.Tools.MSWordReportDesigner",
					"ServerLookupForm." + resource).ToString();
			};
			this.Text = getL18n("Caption");
			this.AddServerButton.Text = getL18n("AddServerButton.Caption");
			this.RemoveServerButton.Text = getL18n("RemoveServerButton.Caption");
			this.EditServerButton.Text = getL18n("EditServerButton.Caption");
			this.SaveBatton.Text = getL18n("SaveBatton.Caption");
			this.ExitButton.Text = getL18n("ExitButton.Caption");
		}

		#endregion

		private System.Windows.Forms.DataGridView ServerGridControl;
		private System.Windows.Forms.Button AddServerButton;
		private System.Windows.Forms.Button EditServerButton;
		private System.Windows.Forms.Button RemoveServerButton;
		private System.Windows.Forms.Button SaveBatton;
		private System.Windows.Forms.Button ExitButton;

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// The grid is read-only with single full-row selection and no user-added or user-deleted
		/// rows, so every list change goes through the buttons. The save and exit buttons carry OK
		/// and Cancel results that close the dialog.
		/// </summary>
		private void InitializeComponent() {
			this.ServerGridControl = new System.Windows.Forms.DataGridView();
			this.AddServerButton = new System.Windows.Forms.Button();
			this.EditServerButton = new System.Windows.Forms.Button();
			this.RemoveServerButton = new System.Windows.Forms.Button();
			this.SaveBatton = new System.Windows.Forms.Button();
			this.ExitButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.ServerGridControl)).
				BeginInit();
			this.SuspendLayout();
			// 
			// ServerGridControl
			// 
			this.ServerGridControl.AllowUserToAddRows = false;
			this.ServerGridControl.AllowUserToDeleteRows = false;
			this.ServerGridControl.AllowUserToResizeRows = false;
			this.ServerGridControl.Anchor = ((System.Windows.Forms.AnchorStyles)
			(((((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right))));
			this.ServerGridControl.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.ServerGridControl.BackgroundColor = System.Drawing.Color.White;
			this.ServerGridControl.ColumnHeadersHeightSizeMode = 
				System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.ServerGridControl.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			this.ServerGridControl.GridColor = System.Drawing.Color.White;
			this.ServerGridControl.Location = new System.Drawing.Point(10, 12);
			this.ServerGridControl.MultiSelect = false;
			this.ServerGridControl.Name = "ServerGridControl";
			this.ServerGridControl.ReadOnly = true;
			this.ServerGridControl.RowHeadersVisible = false;
			this.ServerGridControl.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.ServerGridControl.Size = new System.Drawing.Size(535, 124);
			this.ServerGridControl.StandardTab = true;
			this.ServerGridControl.TabIndex = 0;
			this.ServerGridControl.DoubleClick += 
				new System.EventHandler(this.ServerGridView_DoubleClick);
			// 
			// AddServerButton
			// 
			this.AddServerButton.Anchor = ((System.Windows.Forms.AnchorStyles)
			(((System.Windows.Forms.AnchorStyles.Bottom 
				| System.Windows.Forms.AnchorStyles.Left))));
			this.AddServerButton.Location = new System.Drawing.Point(10, 148);
			this.AddServerButton.Name = "AddServerButton";
			this.AddServerButton.Size = new System.Drawing.Size(90, 23);
			this.AddServerButton.TabIndex = 1;
			this.AddServerButton.Text = "AddServer";
			this.AddServerButton.UseVisualStyleBackColor = true;
			this.AddServerButton.Click += new System.EventHandler(this.AddServerButton_Click);
			// 
			// EditServerButton
			// 
			this.EditServerButton.Anchor = ((System.Windows.Forms.AnchorStyles)
			(((System.Windows.Forms.AnchorStyles.Bottom 
				| System.Windows.Forms.AnchorStyles.Left))));
			this.EditServerButton.Location = new System.Drawing.Point(104, 148);
			this.EditServerButton.Name = "EditServerButton";
			this.EditServerButton.Size = new System.Drawing.Size(90, 23);
			this.EditServerButton.TabIndex = 2;
			this.EditServerButton.Text = "EditServer";
			this.EditServerButton.UseVisualStyleBackColor = true;
			this.EditServerButton.Click += new System.EventHandler(this.EditServerButton_Click);
			// 
			// RemoveServerButton
			// 
			this.RemoveServerButton.Anchor = ((System.Windows.Forms.AnchorStyles)
				(((System.Windows.Forms.AnchorStyles.Bottom 
				| System.Windows.Forms.AnchorStyles.Left))));
			this.RemoveServerButton.Location = new System.Drawing.Point(198, 148);
			this.RemoveServerButton.Name = "RemoveServerButton";
			this.RemoveServerButton.Size = new System.Drawing.Size(90, 23);
			this.RemoveServerButton.TabIndex = 3;
			this.RemoveServerButton.Text = "RemoveServer";
			this.RemoveServerButton.UseVisualStyleBackColor = true;
			this.RemoveServerButton.Click += new System.EventHandler(this.RemoveServerButton_Click);
			// 
			// SaveBatton
			// 
			this.SaveBatton.Anchor = ((System.Windows.Forms.AnchorStyles)
			(((System.Windows.Forms.AnchorStyles.Bottom 
				| System.Windows.Forms.AnchorStyles.Right))));
			this.SaveBatton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.SaveBatton.Location = new System.Drawing.Point(362, 148);
			this.SaveBatton.Name = "SaveBatton";
			this.SaveBatton.Size = new System.Drawing.Size(90, 23);
			this.SaveBatton.TabIndex = 4;
			this.SaveBatton.Text = "SaveBatton";
			this.SaveBatton.UseVisualStyleBackColor = true;
			this.SaveBatton.Click += new System.EventHandler(this.SaveBatton_Click);
			// 
			// ExitButton
			// 
			this.ExitButton.Anchor = ((System.Windows.Forms.AnchorStyles)
			(((System.Windows.Forms.AnchorStyles.Bottom 
				| System.Windows.Forms.AnchorStyles.Right))));
			this.ExitButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ExitButton.Location = new System.Drawing.Point(456, 148);
			this.ExitButton.Name = "ExitButton";
			this.ExitButton.Size = new System.Drawing.Size(90, 23);
			this.ExitButton.TabIndex = 5;
			this.ExitButton.Text = "ExitButton";
			this.ExitButton.UseVisualStyleBackColor = true;
			// 
			// ServerLookupForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(558, 184);
			this.Controls.Add(this.ExitButton);
			this.Controls.Add(this.SaveBatton);
			this.Controls.Add(this.RemoveServerButton);
			this.Controls.Add(this.EditServerButton);
			this.Controls.Add(this.AddServerButton);
			this.Controls.Add(this.ServerGridControl);
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ServerLookupForm";
			this.Text = "ServerLookupForm";
			this.Load += new System.EventHandler(this.ServerLookupForm_Load);
			this.Shown += new System.EventHandler(this.ServerLookupForm_Shown);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(
				this.ServerLookupForm_KeyDown);
			((System.ComponentModel.ISupportInitialize)(this.ServerGridControl)).
				EndInit();
			this.ResumeLayout(false);
		}

		#endregion

	}
}
