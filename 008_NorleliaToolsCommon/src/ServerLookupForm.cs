/*
 * Shows a list of servers in a DevExpress grid and lets the user add, edit and remove entries,
 * then on Save writes the list back and stores the chosen server's name on the connection's user.
 * Load binds the grid to the list and focuses the row whose address matches the connection URI,
 * and Shown then selects the row whose name matches the user's server name. Each change goes
 * through a modal ServerEditForm and ends with ServerListChanged, which refreshes the grid and
 * turns the Edit and Remove buttons on or off.
 */
namespace Norlelia.Tools.Common
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using Norlelia.Common;
	using Norlelia.Core;

	#region Class: ServerLookupForm

	/// <summary>
	/// Форма серверов.
	/// </summary>
	public class ServerLookupForm : BaseForm
	{
		#region Constructors

		/// <summary>
		/// Builds the controls only; the connection and server list that the handlers below rely on
		/// are set only by the other constructor.
		/// </summary>
		internal ServerLookupForm() {
			InitializeComponent();
		}

		/// <summary>
		/// Создает экземпляр класса <see cref="ServerLookupForm"/>.
		/// </summary>
		public ServerLookupForm(IServiceModelConnection serviceModuleConnection, ServerList serverSettingsList)
			: base(serviceModuleConnection) {
			InitializeComponent();
			_serverSettingsList = serverSettingsList;
		}

		#endregion

		#region Properies

		private ServerList _serverSettingsList;
		/// <summary>
		/// Список настроек серверов.
		/// </summary>
		private ServerList ServerSettingsList {
			get { return _serverSettingsList; }
			set { _serverSettingsList = value; }
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Метод редактирует параметры сервера.
		/// </summary>
		private bool EditServer(Server serverSettings) {
			// Field values are copied back only on OK, so Cancel leaves the entry untouched; the
			// return value tells AddServerButton_Click whether to append a new entry.
			var serverEditForm = new ServerEditForm {
				ServerName = serverSettings.Name,
				ServerAddress = serverSettings.Address
			};
			if (serverEditForm.ShowDialog() == DialogResult.OK) {
				serverSettings.Name = serverEditForm.ServerName;
				serverSettings.Address = serverEditForm.ServerAddress;
				ServerListChanged();
				return true;
			} else {
				ServerListChanged();
				return false;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Walks row handles 0, 1, 2… until GetRow returns null and focuses the first row whose
		/// Address equals the URI's OriginalString exactly; with addresses A and B and a URI of B,
		/// handle 1 gets focus.
		/// </summary>
		private void ServerEditForm_Load(object sender, EventArgs e) {
			LocalizeForm();
			ServerGridControl.DataSource = ServerSettingsList;
			// привязка колонок к имени полей.
			ServerNameColumn.FieldName = "Name";
			ServerAddressColumn.FieldName = "Address";
			ServerListChanged();
			if (ServiceModelConnection.ServerUri != null) {
				int i = 0;
				var serverSetting = (Server)ServerGridView.GetRow(i);
				while(serverSetting != null) {
					if (serverSetting.Address == ServiceModelConnection.ServerUri.OriginalString) {
						ServerGridView.FocusedRowHandle = i;
						return;
					}
					i++;
					serverSetting = (Server)ServerGridView.GetRow(i);
				}
			}
		}

		/// <summary>
		/// Runs after Load and passes the list index i straight to the grid as a row handle;
		/// nothing is selected when no name matches.
		/// </summary>
		private void ServerLookupForm_Shown(object sender, EventArgs e) {
			ServerGridControl.Focus();
			var serverName = ServiceModelConnection.User.ServerName;
			for (var i = 0; i < ServerSettingsList.Count; i++) {
				if(ServerSettingsList[i].Name.Equals(serverName)) {
					ServerListChanged();
					ServerGridView.SelectRow(i);
					return;
				}
			}
		}

		private void EditServerButton_Click(object sender, EventArgs e) {
			EditSelectedServer();
		}

		/// <summary>
		/// The new entry is appended only after the editor returns OK, so a cancelled add leaves
		/// the list unchanged.
		/// </summary>
		private void AddServerButton_Click(object sender, EventArgs e) {
			var serverSettings = new Server();
			if (EditServer(serverSettings)) {
				ServerSettingsList.Add(serverSettings);
				ServerListChanged();
			}
		}

		private void RemoveServerButton_Click(object sender, EventArgs e) {
			var selectedRows = ServerGridView.GetSelectedRows();
			// Acts only when exactly one row is selected; zero or several selected rows do
			// nothing.
			if (selectedRows != null && selectedRows.Length == 1) {
				// The selected row handle is mapped to its list index, so grid rows may be in any
				// order.
				ServerSettingsList.RemoveAt(ServerGridView.GetDataSourceRowIndex(selectedRows[0]));
				ServerListChanged();
			}
		}

		private void SaveBatton_Click(object sender, EventArgs e) {
			OKClick();
		}

		private void ServerGridView_DoubleClick(object sender, EventArgs e) {
			EditSelectedServer();
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Обработчик события подтверждения изменений.
		/// </summary>
		private void OKClick() {
			// The whole list is saved even when no row is selected, and the user's server name
			// changes only when exactly one row is selected; SaveBatton's DialogResult of OK then
			// closes the form.
			ServerSettingsList.SaveConfig();
			var selectedRows = ServerGridView.GetSelectedRows();
			if (selectedRows != null && selectedRows.Length == 1) {
				ServiceModelConnection.User.ServerName = ((Server)ServerGridView.GetRow(selectedRows[0])).Name;
			}
		}

		private void EditSelectedServer() {
			// Row handles are turned into list indexes before the list is indexed, as in
			// RemoveServerButton_Click.
			var selectedRows = ServerGridView.GetSelectedRows();
			if (selectedRows != null && selectedRows.Length == 1) {
				EditServer(ServerSettingsList[ServerGridView.GetDataSourceRowIndex(selectedRows[0])]);
			}
		}
		
		#endregion

		#region Methods: Private

		private void ServerGridControl_KeyUp(object sender, KeyEventArgs e) {
			if (e.KeyData == Keys.Return) {
				EditSelectedServer();
				// Setting the form's DialogResult back to None keeps the dialog open after Enter
				// has opened the editor.
				DialogResult = DialogResult.None;
			}
		}

		#endregion

		#region Methods: Private
		
		/// <summary>
		/// Add stays enabled at all times, while Edit and Remove are enabled only when the list has
		/// at least one entry.
		/// </summary>
		private void ServerListChanged() {
			ServerGridView.RefreshData();
			if (ServerSettingsList.Count == 0) {
				EditServerButton.Enabled = false;
				RemoveServerButton.Enabled = false;
			}
			else {
				EditServerButton.Enabled = true;
				RemoveServerButton.Enabled = true;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Локализует форму.
		/// </summary>
		protected override void LocalizeForm(){
			base.LocalizeForm();
			// Prefixes each key with "ServerLookupForm." in the "Norlelia.Tools.Common" resources,
			// so r("Caption") looks up "ServerLookupForm.Caption".
			Func<string, string> r = (string resource) => {
				return new Norlelia.Common.LocalizableString("Norlelia.Tools.Common", "ServerLookupForm." + resource).ToString();
			};
			Text = r("Caption");
			ServerNameColumn.Caption = r("ServerNameColumn.Caption");
			ServerAddressColumn.Caption = r("ServerAddressColumn.Caption");
			AddServerButton.Text = r("AddServerButton.Caption");
			RemoveServerButton.Text = r("RemoveServerButton.Caption");
			EditServerButton.Text = r("EditServerButton.Caption");
			SaveBatton.Text = r("SaveBatton.Caption");
			ExitButton.Text = r("ExitButton.Caption");
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region InitializeComponent

		///<summary>
		///Необходимый метод для поддержки конструктора - не изменяйте
		///содержимое этого метода с помощью редактора кода.
		///</summary>
		private void InitializeComponent() {
			var resources = new ComponentResourceManager(typeof(ServerLookupForm));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.ExitButton = new DevExpress.XtraEditors.SimpleButton();
			this.SaveBatton = new DevExpress.XtraEditors.SimpleButton();
			this.AddServerButton = new DevExpress.XtraEditors.SimpleButton();
			this.EditServerButton = new DevExpress.XtraEditors.SimpleButton();
			this.RemoveServerButton = new DevExpress.XtraEditors.SimpleButton();
			this.ServerGridControl = new DevExpress.XtraGrid.GridControl();
			this.ServerGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.ServerNameColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			this.ServerAddressColumn = new DevExpress.XtraGrid.Columns.GridColumn();
			((System.ComponentModel.ISupportInitialize)(this.ImageCollection)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ServerGridControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ServerGridView)).BeginInit();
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
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.ServerGridControl, 0, 0);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 1;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(591, 182);
			this.tableLayoutPanel1.TabIndex = 1;
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.ColumnCount = 6;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
			this.tableLayoutPanel2.Controls.Add(this.ExitButton, 5, 0);
			this.tableLayoutPanel2.Controls.Add(this.SaveBatton, 4, 0);
			this.tableLayoutPanel2.Controls.Add(this.AddServerButton, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.EditServerButton, 1, 0);
			this.tableLayoutPanel2.Controls.Add(this.RemoveServerButton, 2, 0);
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 148);
			this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 1;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.Size = new System.Drawing.Size(585, 31);
			this.tableLayoutPanel2.TabIndex = 1;
			// 
			// ExitButton
			// 
			this.ExitButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ExitButton.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ExitButton.Location = new System.Drawing.Point(498, 3);
			this.ExitButton.Name = "ExitButton";
			this.ExitButton.Size = new System.Drawing.Size(84, 25);
			this.ExitButton.TabIndex = 60;
			this.ExitButton.Text = "ExitButton";
			// 
			// SaveBatton
			// 
			this.SaveBatton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.SaveBatton.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SaveBatton.Location = new System.Drawing.Point(408, 3);
			this.SaveBatton.Name = "SaveBatton";
			this.SaveBatton.Size = new System.Drawing.Size(84, 25);
			this.SaveBatton.TabIndex = 50;
			this.SaveBatton.Text = "SaveBatton";
			this.SaveBatton.Click += new System.EventHandler(this.SaveBatton_Click);
			// 
			// AddServerButton
			// 
			this.AddServerButton.Dock = System.Windows.Forms.DockStyle.Fill;
			this.AddServerButton.Location = new System.Drawing.Point(3, 3);
			this.AddServerButton.Name = "AddServerButton";
			this.AddServerButton.Size = new System.Drawing.Size(84, 25);
			this.AddServerButton.TabIndex = 20;
			this.AddServerButton.Text = "AddServer";
			this.AddServerButton.Click += new System.EventHandler(this.AddServerButton_Click);
			// 
			// EditServerButton
			// 
			this.EditServerButton.Dock = System.Windows.Forms.DockStyle.Fill;
			this.EditServerButton.Location = new System.Drawing.Point(93, 3);
			this.EditServerButton.Name = "EditServerButton";
			this.EditServerButton.Size = new System.Drawing.Size(84, 25);
			this.EditServerButton.TabIndex = 30;
			this.EditServerButton.Text = "EditServer";
			this.EditServerButton.Click += new System.EventHandler(this.EditServerButton_Click);
			// 
			// RemoveServerButton
			// 
			this.RemoveServerButton.Dock = System.Windows.Forms.DockStyle.Fill;
			this.RemoveServerButton.Location = new System.Drawing.Point(183, 3);
			this.RemoveServerButton.Name = "RemoveServerButton";
			this.RemoveServerButton.Size = new System.Drawing.Size(94, 25);
			this.RemoveServerButton.TabIndex = 40;
			this.RemoveServerButton.Text = "RemoveServer";
			this.RemoveServerButton.Click += new System.EventHandler(this.RemoveServerButton_Click);
			// 
			// ServerGridControl
			// 
			this.ServerGridControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ServerGridControl.Location = new System.Drawing.Point(3, 3);
			this.ServerGridControl.MainView = this.ServerGridView;
			this.ServerGridControl.Name = "ServerGridControl";
			this.ServerGridControl.Size = new System.Drawing.Size(585, 142);
			this.ServerGridControl.TabIndex = 10;
			this.ServerGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
						this.ServerGridView});
			this.ServerGridControl.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ServerGridControl_KeyUp);
			// 
			// ServerGridView
			// 
			this.ServerGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
						this.ServerNameColumn,
						this.ServerAddressColumn});
			this.ServerGridView.GridControl = this.ServerGridControl;
			this.ServerGridView.Name = "ServerGridView";
			this.ServerGridView.OptionsBehavior.Editable = false;
			this.ServerGridView.OptionsBehavior.FocusLeaveOnTab = true;
			this.ServerGridView.OptionsBehavior.ReadOnly = true;
			this.ServerGridView.OptionsCustomization.AllowFilter = false;
			this.ServerGridView.OptionsCustomization.AllowGroup = false;
			this.ServerGridView.OptionsNavigation.UseTabKey = false;
			this.ServerGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.ServerGridView.OptionsSelection.UseIndicatorForSelection = false;
			this.ServerGridView.OptionsView.ShowGroupPanel = false;
			this.ServerGridView.OptionsView.ShowIndicator = false;
			this.ServerGridView.DoubleClick += new System.EventHandler(this.ServerGridView_DoubleClick);
			// 
			// ServerNameColumn
			// 
			this.ServerNameColumn.Caption = "ServerNameColumn";
			this.ServerNameColumn.FieldName = "Name";
			this.ServerNameColumn.Name = "ServerNameColumn";
			this.ServerNameColumn.Visible = true;
			this.ServerNameColumn.VisibleIndex = 0;
			this.ServerNameColumn.Width = 145;
			// 
			// ServerAddressColumn
			// 
			this.ServerAddressColumn.Caption = "ServerAddressColumn";
			this.ServerAddressColumn.FieldName = "Address";
			this.ServerAddressColumn.Name = "ServerAddressColumn";
			this.ServerAddressColumn.Visible = true;
			this.ServerAddressColumn.VisibleIndex = 1;
			this.ServerAddressColumn.Width = 327;
			// 
			// ServerLookupForm
			// 
			this.AcceptButton = this.SaveBatton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.ExitButton;
			this.ClientSize = new System.Drawing.Size(591, 182);
			this.Controls.Add(this.tableLayoutPanel1);
			this.MinimumSize = new System.Drawing.Size(599, 216);
			this.Name = "ServerLookupForm";
			this.Text = "ServerEditForm";
			this.Load += new System.EventHandler(this.ServerEditForm_Load);
			this.Shown += new System.EventHandler(this.ServerLookupForm_Shown);
			((System.ComponentModel.ISupportInitialize)(this.ImageCollection)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ServerGridControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ServerGridView)).EndInit();
			this.ResumeLayout(false);
		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private DevExpress.XtraEditors.SimpleButton ExitButton;
		private DevExpress.XtraEditors.SimpleButton SaveBatton;
		private DevExpress.XtraEditors.SimpleButton AddServerButton;
		private DevExpress.XtraEditors.SimpleButton RemoveServerButton;
		private DevExpress.XtraEditors.SimpleButton EditServerButton;
		/// <summary>
		/// Hosts ServerGridView, whose row handles, selection and focus the handlers above use.
		/// </summary>
		private DevExpress.XtraGrid.GridControl ServerGridControl;
		private DevExpress.XtraGrid.Views.Grid.GridView ServerGridView;
		private DevExpress.XtraGrid.Columns.GridColumn ServerNameColumn;
		private DevExpress.XtraGrid.Columns.GridColumn ServerAddressColumn;

		#endregion

	}
	#endregion

}
