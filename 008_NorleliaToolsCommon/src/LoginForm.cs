/*
 * Runs a login dialog that collects user name, password, server and workspace, then signs in
 * through the shared ServiceModelConnection. On Load the form localizes its captions, fills the
 * user name and the server list from the connection's user, and shows the saved workspace name. On
 * Shown it collapses the extra server/workspace panel, and ValidateForm expands it again whenever
 * a server or workspace is missing. Changing the server resets _workspaceListIsLoaded, so the next
 * workspace drop-down click asks the server for its workspaces. A successful login switches the
 * thread cultures and closes the dialog with OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Norlelia.Common;
// No using of Norlelia.Common.TextLocalization or Norlelia.Common.Tools: no type of these parts lives in them.
using Norlelia.Core;
using System.Threading;
using Norlelia.Core.ServiceModelContract;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;

namespace Norlelia.Tools.Common
{
	public class LoginForm : BaseForm
	{
		#region Fields: private

		/// <summary>
		/// The Expanded setter applies these heights: 160/110 for the form and table when
		/// collapsed, 250/200 when expanded.
		/// </summary>
		private int _colapsedPageHeight = 160;
		private int _expandedPageHeight = 250;
		private int _colapsedPanelHeight = 110;
		private int _expandedPanelHeight = 200;
		/// <summary>
		/// Becomes true once FillWorkspaceList has put a non-empty list into the combo; server
		/// changes clear it, so the list is fetched at most once per chosen server.
		/// </summary>
		private bool _workspaceListIsLoaded;

		private List<System.Globalization.CultureInfo> _cultureInfoes;
		private ServerList _serverSettingsList;
		private bool _expanded;

		#endregion

		#region Constructors: public

		internal LoginForm()
		{
			InitializeComponent();
			DoLoginButton.Enabled = false;
			Expanded = false;
		}

		public LoginForm(IServiceModelConnection serviceClient) : base(serviceClient)
		{
			InitializeComponent();
			DoLoginButton.Enabled = false;
			Expanded = false;
		}

		#endregion

		#region Properties: public



		private List<System.Globalization.CultureInfo> CultureInfoes
		{
			get { return _cultureInfoes ?? (_cultureInfoes = new List<System.Globalization.CultureInfo>()); }
		}

		// ServerList, here and below, is Norlelia.Tools.Common's class, not Norlelia.Common's.
		private ServerList ServerSettingsList {
			// Loaded from config on first read; ServerEdit_ButtonClick replaces the field after
			// the lookup dialog returns OK, so later reads see the reloaded config.
			get { return _serverSettingsList ?? (_serverSettingsList = ServerList.FromConfig()); }
		}

		/// <summary>
		/// When collapsed, the server and workspace combos leave the tab order; image indexes 3 and
		/// 2 are the "ExpandButtonImage" and "ColapseButtonImage" keys set in InitializeComponent.
		/// </summary>
		private bool Expanded {
			get {
				return _expanded;
			}
			set {
				_expanded = value;
				if(!_expanded) {
					Height = _colapsedPageHeight;
					MainTableLayout.Height = _colapsedPanelHeight;
					ServerEdit.TabStop = false;
					WorkspacesEdit.TabStop = false;
					ExpandButton.ImageIndex = 3;
				}
				else {
					Height = _expandedPageHeight;
					MainTableLayout.Height = _expandedPanelHeight;
					ServerEdit.TabStop = true;
					WorkspacesEdit.TabStop = true;
					ExpandButton.ImageIndex = 2;
				}
			}
		}

		#endregion

		#region Methods: private

		/// <summary>
		/// Asks the service for the workspaces at the selected server's address. With no server, or
		/// a null or empty answer, it returns without changes and leaves the flag false, so the
		/// next click tries again. Otherwise it replaces the items and preselects the user's saved
		/// workspace name if the server lists it.
		/// </summary>
		private void FillWorkspaceList(string userName)
		{
			if(ServerEdit.SelectedItem == null) {
				return;
			}
			string[] workspaceNames;
			var selectedServer = (Server)ServerEdit.SelectedItem;

			workspaceNames = ServiceModelConnection.GetWorkspaces(new Uri(selectedServer.Address));

			if(workspaceNames == null || workspaceNames.Length == 0) {
				return;
			}
			WorkspacesEdit.Properties.Items.Clear();
			WorkspacesEdit.Properties.Items.AddRange(workspaceNames);
			for(int i = 0; i < WorkspacesEdit.Properties.Items.Count; i++) {
				string item = WorkspacesEdit.Properties.Items[i].ToString();
				if(item == ServiceModelConnection.User.WorkspaceName) {
					WorkspacesEdit.SelectedItem = WorkspacesEdit.Properties.Items[i];
					_workspaceListIsLoaded = true;	
					break;
				}
			}					
			_workspaceListIsLoaded = true;	
		}

		private void Expand()	{
			Expanded = !Expanded;
		}

		/// <summary>
		/// The workspace combo is enabled only with a user name and a server, and login needs a
		/// server plus a non-empty workspace. For example, a typed user name with no server
		/// disables both the combo and the button, and expands the form so the missing fields can
		/// be seen.
		/// </summary>
		private void ValidateForm()
		{
			if(string.IsNullOrEmpty(UserNameEdit.Text)) {
				WorkspacesEdit.Enabled = false;
			} else {
				WorkspacesEdit.Enabled = (ServerEdit.SelectedItem == null) ? false : true;
			}
			if((ServerEdit.SelectedItem == null) || (WorkspacesEdit.SelectedItem == null) || string.IsNullOrEmpty(WorkspacesEdit.SelectedItem.ToString())) {
				DoLoginButton.Enabled = false;
				Expanded = true;
			}
			else {
				DoLoginButton.Enabled = true;
			}
		}

		/// <summary>
		/// Clears the selection and the loaded flag before refilling the combo. It then selects the
		/// server whose Name matches the user's ServerName and points the connection at that
		/// server's address.
		/// </summary>
		private void InitilizeServerEdit()
		{
			_workspaceListIsLoaded = false;
			ServerEdit.SelectedItem = null;
			ServerEdit.Properties.Items.Clear();
			ServerEdit.Properties.Items.AddRange(ServerSettingsList);
			foreach(Server server in ServerEdit.Properties.Items) {
				if(server.Name == ServiceModelConnection.User.ServerName) {
					int selectedIndex = ServerEdit.Properties.Items.IndexOf(server);
					ServerEdit.SelectedIndex = selectedIndex;
					ServiceModelConnection.ServerUri = new Uri(server.Address);
					break;
				}
			}		
			ValidateForm();
		}

		/// <summary>
		/// Upper-cases only the first character, using the culture's own casing rules, so
		/// "français" becomes "Français"; an empty native name is returned as it is.
		/// </summary>
		private string CultureNativeNameToCamelCase(System.Globalization.CultureInfo culture) {
			string resultValue = culture.NativeName;
			if (!string.IsNullOrEmpty(resultValue) && (resultValue.Length > 0)) {
				var firstSimbol = resultValue[0];
				resultValue = resultValue.Remove(0, 1);
				resultValue = resultValue.Insert(0, Char.ToUpper(firstSimbol, culture).ToString());
			}
			return resultValue;
		}

		#endregion

		#region Events: private

		/// <summary>
		/// The workspace text is set last, after server setup, which can clear the workspace items.
		/// </summary>
		private void Login_Load(object sender, EventArgs e)
		{
			LocalizeForm();
			UserNameEdit.Text = ServiceModelConnection.User.Name;
			InitilizeServerEdit();
			WorkspacesEdit.Text = ServiceModelConnection.User.WorkspaceName;			
		}

		/// <summary>
		/// Focus goes to the password when a user name is already filled. Collapsing first and then
		/// validating leaves the form expanded only when server or workspace is incomplete.
		/// </summary>
		private void LoginForm_Shown(object sender, EventArgs e)
		{
			UserNameEdit.Focus() ;
			if(!string.IsNullOrEmpty(UserNameEdit.Text)) {
				UserPasswordEdit.Focus();
			}
			Expanded = false;
			ValidateForm();
		}

		private void DoLoginButton_Click(object sender, EventArgs e)
		{
			string login = UserNameEdit.Text;
			string password = UserPasswordEdit.Text;
			Server server = (Server)ServerEdit.SelectedItem;
			// The button is enabled only when ValidateForm saw a selected workspace.
			string workspace = WorkspacesEdit.SelectedItem.ToString();
			// Login runs behind the waiting mask and returns whether it succeeded. On success the
			// user's culture is applied to this thread before the dialog closes with OK; a failure
			// closes it with Abort.
			bool authenticated = Waiting.ShowMask(this, () => ServiceModelConnection.Login(login, password, server, workspace));

			if(authenticated) {
				Thread.CurrentThread.CurrentCulture = ServiceModelConnection.User.Culture;
				Thread.CurrentThread.CurrentUICulture = ServiceModelConnection.User.Culture;
				DialogResult = DialogResult.OK;
			}
			else {
				DialogResult = DialogResult.Abort;
			}		
		}

		private void WorkspacesEdit_SelectedValueChanged(object sender, EventArgs e) {
			ValidateForm();
		}

		/// <summary>
		/// Points the connection at the new server, then drops the old workspace list and the flag,
		/// so the next combo click loads workspaces from the new server.
		/// </summary>
		private void ServerEdit_SelectedIndexChanged(object sender, EventArgs e) {
			if(ServerEdit.SelectedItem != null) {
				ServiceModelConnection.ServerUri = new Uri(((Server)ServerEdit.SelectedItem).Address);
			}
			_workspaceListIsLoaded = false;
			WorkspacesEdit.SelectedItem = null;
			WorkspacesEdit.Properties.Items.Clear();			
			ValidateForm();
		}

		/// <summary>
		/// Only the ellipsis button opens the server lookup; after OK the server list is reread
		/// from config and the combo is rebuilt.
		/// </summary>
		private void ServerEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
		{
			if(e.Button.Kind == ButtonPredefines.Ellipsis) {
				var serverLookupForm = new ServerLookupForm(ServiceModelConnection, ServerSettingsList);			
				if (serverLookupForm.ShowDialog() == DialogResult.OK) { 
					_serverSettingsList = ServerList.FromConfig();
					InitilizeServerEdit();
				}
			}
		}

		/// <summary>
		/// The list is fetched lazily, on the combo button, only when a user name and server are
		/// set and nothing is loaded yet.
		/// </summary>
		private void WorkspacesEdit_ButtonClick(object sender, ButtonPressedEventArgs e) {
			if ((e.Button.Kind == ButtonPredefines.Combo) && !string.IsNullOrEmpty(UserNameEdit.Text) && (ServerEdit.SelectedItem != null) && !_workspaceListIsLoaded) {
				FillWorkspaceList(UserNameEdit.Text);
			}
		}

		private void ExpandButton_Click(object sender, EventArgs e)
		{
			Expand();
		}

		private void UserNameEdit_EditValueChanged(object sender, EventArgs e) {
			ValidateForm();
		}

		#endregion

		#region Methods: protected

		protected override void LocalizeForm() {
			base.LocalizeForm();
			// Resource keys are prefixed with "LoginForm.", e.g. "Caption" looks up
			// "LoginForm.Caption" in "Norlelia.Tools.Common".
			Func<string, string> getLocalizableString = (resource) => new LocalizableString("Norlelia.Tools.Common", "LoginForm." + resource).ToString();
			Text = getLocalizableString("Caption");
			UserNameCaption.Text = getLocalizableString("UserName.Caption");
			UserPasswordCaption.Text = getLocalizableString("UserPassword.Caption");
			ServerCaption.Text = getLocalizableString("ServerCaption.Caption");
			WorkspaceCaption.Text = getLocalizableString("Workspaces.Caption");
			DoLoginButton.Text = getLocalizableString("DoLoginButton.Caption");
			ExitButton.Text = getLocalizableString("ExitButton.Caption");
			AddationalParametersLabel.Text = getLocalizableString("AddationalParametersLabel");
		}

		#endregion

		#region Controls

		#region Controls: private

		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private SimpleButton DoLoginButton;
		private LabelControl UserNameCaption;
		private LabelControl UserPasswordCaption;
		private PanelControl MainPanel;
		private SimpleButton ExitButton;
		internal TextEdit UserNameEdit;
		internal TextEdit UserPasswordEdit;
		private TableLayoutPanel tableLayoutPanel2;
		private LabelControl AddationalParametersLabel;
		private SimpleButton ExpandButton;
		internal ComboBoxEdit WorkspacesEdit;
		private LabelControl WorkspaceCaption;
		private LabelControl ServerCaption;
		internal ComboBoxEdit ServerEdit;
		private TableLayoutPanel MainTableLayout;
		private PanelControl AddationPanel;
		#endregion
	
		#region Methods: protected

		/// <summary>
		/// Disposes the designer's component container before the base form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code

		/// <summary>
		/// MainTableLayout stacks four rows: the credentials panel, the expand row, the extra
		/// server/workspace panel in the percent row that takes up height changes, and the buttons.
		/// AcceptButton and CancelButton bind Enter to login and Escape to exit.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginForm));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.UserNameEdit = new DevExpress.XtraEditors.TextEdit();
			this.UserPasswordEdit = new DevExpress.XtraEditors.TextEdit();
			this.UserNameCaption = new DevExpress.XtraEditors.LabelControl();
			this.UserPasswordCaption = new DevExpress.XtraEditors.LabelControl();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.WorkspacesEdit = new DevExpress.XtraEditors.ComboBoxEdit();
			this.WorkspaceCaption = new DevExpress.XtraEditors.LabelControl();
			this.ServerCaption = new DevExpress.XtraEditors.LabelControl();
			this.ServerEdit = new DevExpress.XtraEditors.ComboBoxEdit();
			this.AddationalParametersLabel = new DevExpress.XtraEditors.LabelControl();
			this.ExpandButton = new DevExpress.XtraEditors.SimpleButton();
			this.ExitButton = new DevExpress.XtraEditors.SimpleButton();
			this.DoLoginButton = new DevExpress.XtraEditors.SimpleButton();
			this.MainPanel = new DevExpress.XtraEditors.PanelControl();
			this.AddationPanel = new DevExpress.XtraEditors.PanelControl();
			this.MainTableLayout = new System.Windows.Forms.TableLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.ImageCollection)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.UserNameEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.UserPasswordEdit.Properties)).BeginInit();
			this.tableLayoutPanel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.WorkspacesEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ServerEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.MainPanel)).BeginInit();
			this.MainPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.AddationPanel)).BeginInit();
			this.AddationPanel.SuspendLayout();
			this.MainTableLayout.SuspendLayout();
			this.SuspendLayout();
			// 
			// ImageCollection
			// 
			this.ImageCollection.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("ImageCollection.ImageStream")));
			this.ImageCollection.Images.SetKeyName(0, "solutionexplorermodule-entityschemamanager.png");
			this.ImageCollection.Images.SetKeyName(1, "entityschemadesigner-lookupcolumn.png");
			this.ImageCollection.Images.SetKeyName(2, "ColapseButtonImage");
			this.ImageCollection.Images.SetKeyName(3, "ExpandButtonImage");
			// 
			// defaultLookAndFeel1
			// 
			this.defaultLookAndFeel1.LookAndFeel.SkinName = "Blue";
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.UserNameEdit, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.UserPasswordEdit, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.UserNameCaption, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.UserPasswordCaption, 0, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(2, 2);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(316, 53);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// UserNameEdit
			// 
			this.UserNameEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.UserNameEdit.Location = new System.Drawing.Point(93, 3);
			this.UserNameEdit.Name = "UserNameEdit";
			this.UserNameEdit.Size = new System.Drawing.Size(220, 20);
			this.UserNameEdit.TabIndex = 10;
			this.UserNameEdit.EditValueChanged += new System.EventHandler(this.UserNameEdit_EditValueChanged);
			// 
			// UserPasswordEdit
			// 
			this.UserPasswordEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.UserPasswordEdit.Location = new System.Drawing.Point(93, 29);
			this.UserPasswordEdit.Name = "UserPasswordEdit";
			this.UserPasswordEdit.Properties.PasswordChar = '●';
			this.UserPasswordEdit.Size = new System.Drawing.Size(220, 20);
			this.UserPasswordEdit.TabIndex = 20;
			// 
			// UserNameCaption
			// 
			this.UserNameCaption.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.UserNameCaption.Location = new System.Drawing.Point(3, 6);
			this.UserNameCaption.Name = "UserNameCaption";
			this.UserNameCaption.Size = new System.Drawing.Size(86, 13);
			this.UserNameCaption.TabIndex = 3;
			this.UserNameCaption.Text = "UserNameCaption";
			// 
			// UserPasswordCaption
			// 
			this.UserPasswordCaption.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.UserPasswordCaption.Location = new System.Drawing.Point(3, 33);
			this.UserPasswordCaption.Name = "UserPasswordCaption";
			this.UserPasswordCaption.Size = new System.Drawing.Size(105, 13);
			this.UserPasswordCaption.TabIndex = 3;
			this.UserPasswordCaption.Text = "UserPasswordCaption";
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.ColumnCount = 3;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 30F));
			this.tableLayoutPanel2.Controls.Add(this.WorkspacesEdit, 1, 1);
			this.tableLayoutPanel2.Controls.Add(this.WorkspaceCaption, 0, 1);
			this.tableLayoutPanel2.Controls.Add(this.ServerCaption, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.ServerEdit, 1, 0);
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel2.Location = new System.Drawing.Point(2, 2);
			this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 2;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
			this.tableLayoutPanel2.Size = new System.Drawing.Size(316, 54);
			this.tableLayoutPanel2.TabIndex = 1;
			// 
			// WorkspacesEdit
			// 
			this.tableLayoutPanel2.SetColumnSpan(this.WorkspacesEdit, 2);
			this.WorkspacesEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.WorkspacesEdit.Location = new System.Drawing.Point(93, 29);
			this.WorkspacesEdit.Name = "WorkspacesEdit";
			this.WorkspacesEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.WorkspacesEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			this.WorkspacesEdit.Properties.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.WorkspacesEdit_ButtonClick);
			this.WorkspacesEdit.Size = new System.Drawing.Size(220, 20);
			this.WorkspacesEdit.TabIndex = 50;
			this.WorkspacesEdit.SelectedValueChanged += new System.EventHandler(this.WorkspacesEdit_SelectedValueChanged);
			// 
			// WorkspaceCaption
			// 
			this.WorkspaceCaption.Location = new System.Drawing.Point(3, 29);
			this.WorkspaceCaption.Name = "WorkspaceCaption";
			this.WorkspaceCaption.Size = new System.Drawing.Size(75, 13);
			this.WorkspaceCaption.TabIndex = 3;
			this.WorkspaceCaption.Text = "WorkspaceCaption";
			// 
			// ServerCaption
			// 
			this.ServerCaption.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.ServerCaption.Location = new System.Drawing.Point(3, 6);
			this.ServerCaption.Name = "ServerCaption";
			this.ServerCaption.Size = new System.Drawing.Size(69, 13);
			this.ServerCaption.TabIndex = 41;
			this.ServerCaption.Text = "ServerCaption";
			// 
			// ServerEdit
			// 
			this.tableLayoutPanel2.SetColumnSpan(this.ServerEdit, 2);
			this.ServerEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ServerEdit.Location = new System.Drawing.Point(93, 3);
			this.ServerEdit.Name = "ServerEdit";
			this.ServerEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
	        new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
	        new DevExpress.XtraEditors.Controls.EditorButton()});
			this.ServerEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			this.ServerEdit.Size = new System.Drawing.Size(220, 20);
			this.ServerEdit.TabIndex = 40;
			this.ServerEdit.SelectedIndexChanged += new System.EventHandler(this.ServerEdit_SelectedIndexChanged);
			this.ServerEdit.ButtonClick += new ButtonPressedEventHandler(this.ServerEdit_ButtonClick);
			// 
			// AddationalParametersLabel
			// 
			this.AddationalParametersLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.MainTableLayout.SetColumnSpan(this.AddationalParametersLabel, 2);
			this.AddationalParametersLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.AddationalParametersLabel.Location = new System.Drawing.Point(33, 63);
			this.AddationalParametersLabel.Name = "AddationalParametersLabel";
			this.AddationalParametersLabel.Size = new System.Drawing.Size(260, 20);
			this.AddationalParametersLabel.TabIndex = 1;
			this.AddationalParametersLabel.Text = "Дополнительные параметры";
			// 
			// ExpandButton
			// 
			this.ExpandButton.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ExpandButton.ImageIndex = 2;
			this.ExpandButton.ImageList = this.ImageCollection;
			this.ExpandButton.Location = new System.Drawing.Point(3, 63);
			this.ExpandButton.Name = "ExpandButton";
			this.ExpandButton.Size = new System.Drawing.Size(24, 20);
			this.ExpandButton.TabIndex = 30;
			this.ExpandButton.Click += new System.EventHandler(this.ExpandButton_Click);
			// 
			// ExitButton
			// 
			this.ExitButton.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.MainTableLayout.SetColumnSpan(this.ExitButton, 2);
			this.ExitButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ExitButton.Location = new System.Drawing.Point(234, 152);
			this.ExitButton.Name = "ExitButton";
			this.ExitButton.Size = new System.Drawing.Size(89, 20);
			this.ExitButton.TabIndex = 80;
			this.ExitButton.Text = "ExitButton";
			// 
			// DoLoginButton
			// 
			this.DoLoginButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.DoLoginButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.DoLoginButton.Location = new System.Drawing.Point(138, 152);
			this.DoLoginButton.Name = "DoLoginButton";
			this.DoLoginButton.Size = new System.Drawing.Size(90, 20);
			this.DoLoginButton.TabIndex = 70;
			this.DoLoginButton.Text = "DoLoginButton";
			this.DoLoginButton.Click += new System.EventHandler(this.DoLoginButton_Click);
			// 
			// MainPanel
			// 
			this.MainTableLayout.SetColumnSpan(this.MainPanel, 4);
			this.MainPanel.Controls.Add(this.tableLayoutPanel1);
			this.MainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.MainPanel.Location = new System.Drawing.Point(3, 3);
			this.MainPanel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.MainPanel.Name = "MainPanel";
			this.MainPanel.Size = new System.Drawing.Size(320, 57);
			this.MainPanel.TabIndex = 1;
			// 
			// AddationPanel
			// 
			this.MainTableLayout.SetColumnSpan(this.AddationPanel, 14);
			this.AddationPanel.Controls.Add(this.tableLayoutPanel2);
			this.AddationPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.AddationPanel.Location = new System.Drawing.Point(3, 89);
			this.AddationPanel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 2);
			this.AddationPanel.Name = "AddationPanel";
			this.AddationPanel.Size = new System.Drawing.Size(320, 58);
			this.AddationPanel.TabIndex = 61;
			// 
			// MainTableLayout
			// 
			this.MainTableLayout.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
	    | System.Windows.Forms.AnchorStyles.Right)));
			this.MainTableLayout.ColumnCount = 4;
			this.MainTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 30F));
			this.MainTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.MainTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 65F));
			this.MainTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 30F));
			this.MainTableLayout.Controls.Add(this.ExitButton, 2, 3);
			this.MainTableLayout.Controls.Add(this.AddationPanel, 0, 2);
			this.MainTableLayout.Controls.Add(this.DoLoginButton, 1, 3);
			this.MainTableLayout.Controls.Add(this.AddationalParametersLabel, 1, 1);
			this.MainTableLayout.Controls.Add(this.ExpandButton, 0, 1);
			this.MainTableLayout.Controls.Add(this.MainPanel, 0, 0);
			this.MainTableLayout.Location = new System.Drawing.Point(9, 9);
			this.MainTableLayout.Margin = new System.Windows.Forms.Padding(0);
			this.MainTableLayout.Name = "MainTableLayout";
			this.MainTableLayout.RowCount = 4;
			this.MainTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 60F));
			this.MainTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
			this.MainTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.MainTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
			this.MainTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.MainTableLayout.Size = new System.Drawing.Size(326, 175);
			this.MainTableLayout.TabIndex = 62;
			// 
			// LoginForm
			// 
			this.AcceptButton = this.DoLoginButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.CancelButton = this.ExitButton;
			this.ClientSize = new System.Drawing.Size(344, 193);
			this.Controls.Add(this.MainTableLayout);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(350, 100);
			this.Name = "LoginForm";
			this.ShowIcon = false;
			this.Load += new System.EventHandler(this.Login_Load);
			this.Shown += new System.EventHandler(this.LoginForm_Shown);
			((System.ComponentModel.ISupportInitialize)(this.ImageCollection)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.UserNameEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.UserPasswordEdit.Properties)).EndInit();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.WorkspacesEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ServerEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.MainPanel)).EndInit();
			this.MainPanel.ResumeLayout(false);
			this.MainPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.AddationPanel)).EndInit();
			this.AddationPanel.ResumeLayout(false);
			this.MainTableLayout.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
	
		#endregion
	}
}
