/*
 * Runs a login dialog: on Load it localizes the captions, fills the user name from
 * ServiceModelConnection.User, lists the servers from ServerList.FromConfig and preselects the
 * user's saved server and solution. Picking a server points ServiceModelConnection.ServerUri at
 * that server's address and empties the solution box. The box is then refilled from the server on
 * the first mouse click. ValidateForm runs after edits and selection changes, and it enables login
 * only when a server and a non-empty solution are both chosen. Login sends the credentials through
 * ServiceModelConnection and, on success, switches the thread cultures, registers the active
 * document and stores a report connection on the add-in.
 */
namespace Norlelia.Tools.MSWordReportDesigner
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using Authorization;
    using Common;
    // The Waiting used here lives in QualeTorServiceReference.
    using QualeTorServiceReference;
    using Norlelia.Common;

    public class LoginForm : BaseForm
    {
        /// <summary>
        /// Becomes true once FillSolutionList has put the server's workspaces in the solution box.
        /// It is reset when the server changes or the server list is rebuilt, so the next click
        /// fetches again.
        /// </summary>
        private bool _solutionListIsLoaded;
        private List<CultureInfo> _cultureInfoes;
        private ServerList _serverSettingsList;
        private bool _expanded;
        private IContainer components;
        private TextBox UserNameEdit;
        private TextBox UserPasswordEdit;
        private ComboBox ServerEdit;
        private Button ServerEdit_Button;
        private ComboBox SolutionsEdit;
        private Button DoLoginButton;
        private Button ExitButton;
        private Label NameCaption;
        private Label UserPasswordCaption;
        private Label ServerCaption;
        private Label SolutionCaption;

        /// <summary>
        /// Builds the controls without passing a connection to BaseForm. Login starts disabled
        /// until ValidateForm sees a complete selection.
        /// </summary>
        internal LoginForm() {
            InitializeComponent();
            DoLoginButton.Enabled = false;
            Expanded = false;
        }

        public LoginForm(IServiceModelConnection serviceClient)
            : base(serviceClient) {
            InitializeComponent();
            DoLoginButton.Enabled = false;
            Expanded = false;
        }

        private List<CultureInfo> CultureInfoes {
            get { return _cultureInfoes ?? (_cultureInfoes = new List<CultureInfo>()); }
        }

        /// <summary>
        /// Read from configuration on first access and then cached. ServerEdit_Button_Click
        /// replaces the cache after the lookup dialog returns OK.
        /// </summary>
        private ServerList ServerSettingsList {
            get {
                return _serverSettingsList ?? (_serverSettingsList = ServerList.FromConfig());
            }
        }

        /// <summary>
        /// The setter only changes the tab stops of the server and solution boxes and the button
        /// image index: 2 when expanded, 3 when collapsed.
        /// </summary>
        private bool Expanded {
            get {
                return _expanded;
            }
            set {
                _expanded = value;
                if (_expanded) {
                    ServerEdit.TabStop = true;
                    SolutionsEdit.TabStop = true;
                    ServerEdit_Button.ImageIndex = 2;
                    return;
                }
                ServerEdit.TabStop = false;
                SolutionsEdit.TabStop = false;
                ServerEdit_Button.ImageIndex = 3;
            }
        }

        /// <summary>
        /// Asks the selected server for its workspace names and selects the one equal to the user's
        /// saved SolutionName. With no server, or with a null or empty result, the old items stay
        /// and the loaded flag stays false, so the next click tries again.
        /// </summary>
        private void FillSolutionList(string userName) {
            if (ServerEdit.SelectedItem == null) {
                return;
            }
            var server = (Server) ServerEdit.SelectedItem;
            string[] workspaces = ServiceModelConnection.GetWorkspaces(new Uri(server.Address));
            if ((workspaces == null) || workspaces.Length == 0) {
                return;
            }
            SolutionsEdit.Items.Clear();
            SolutionsEdit.Items.AddRange(workspaces);
            // Example: workspaces {"A","B"} with SolutionName "B" selects index 1. If no name
            // matches, nothing is selected and login stays disabled until the user picks a
            // solution.
            for (int i = 0; i < SolutionsEdit.Items.Count; i++) {
                if (SolutionsEdit.Items[i].ToString() ==
                    ServiceModelConnection.User.SolutionName) {
                    SolutionsEdit.SelectedItem = SolutionsEdit.Items[i];
                    _solutionListIsLoaded = true;
                    return;
                }
            }
            _solutionListIsLoaded = true;
        }

        private void Expand() {
            Expanded = !Expanded;
        }

        /// <summary>
        /// The solution box is enabled only while a server is selected. A missing server, a missing
        /// solution or a solution with empty text disables login and forces Expanded to true. User
        /// name and password are not checked here.
        /// </summary>
        private void ValidateForm() {
            SolutionsEdit.Enabled = ServerEdit.SelectedItem != null;
            if (ServerEdit.SelectedItem == null ||
                SolutionsEdit.SelectedItem == null ||
                string.IsNullOrEmpty(SolutionsEdit.SelectedItem.ToString())) {
                DoLoginButton.Enabled = false;
                Expanded = true;
                return;
            }
            DoLoginButton.Enabled = true;
        }

        /// <summary>
        /// Rebuilds the server box and selects the first server whose Name equals the user's saved
        /// ServerName. Clearing the selection and resetting the loaded flag makes the solution box
        /// fetch again for the new server.
        /// </summary>
        private void InitilizeServerEdit() {
            _solutionListIsLoaded = false;
            ServerEdit.SelectedItem = null;
            ServerEdit.Items.Clear();
            ServerEdit.Items.AddRange(ServerSettingsList.ToArray());
            foreach (Server server in ServerEdit.Items) {
                if (server.Name == ServiceModelConnection.User.ServerName) {
                    int selectedIndex = ServerEdit.Items.IndexOf(server);
                    // Setting SelectedIndex raises SelectedIndexChanged, which also sets ServerUri
                    // and empties the solution box.
                    ServerEdit.SelectedIndex = selectedIndex;
                    ServiceModelConnection.ServerUri = new Uri(server.Address);
                    break;
                }
            }
            ValidateForm();
        }

        /// <summary>
        /// Seeds the solution box with only the saved SolutionName, so login can be enabled without
        /// a server call. Nothing happens when that name or the server text is empty.
        /// </summary>
        private void InitilizeSolutionsEdit() {
            if (string.IsNullOrEmpty(ServiceModelConnection.User.SolutionName) ||
                string.IsNullOrEmpty(ServerEdit.Text)) {
                return;
            }
            SolutionsEdit.Text = ServiceModelConnection.User.SolutionName;
            SolutionsEdit.Items.Add(ServiceModelConnection.User.SolutionName);
            SolutionsEdit.SelectedItem = SolutionsEdit.Items[0];
        }

        /// <summary>
        /// Upper-cases only the first character, using the culture's own casing rules. For example,
        /// "español" becomes "Español"; an empty name is returned as it is.
        /// </summary>
        private string CultureNativeNameToCamelCase(CultureInfo culture) {
            string simpleString = culture.NativeName;

            if (!string.IsNullOrEmpty(simpleString) && simpleString.Length > 0) {
                char[] letters = simpleString.ToCharArray();
                char first = letters[0];
                simpleString = simpleString.Remove(0, 1);
                simpleString = simpleString.Insert(0, char.ToUpper(first, culture).ToString());
            }
            return simpleString;
        }

        private void SolutionsEdit_SelectedValueChanged(object sender, EventArgs e) {
            ValidateForm();
        }

        /// <summary>
        /// Any solution chosen for the old server is no longer valid. The list is emptied and
        /// marked unloaded before the form is validated again.
        /// </summary>
        private void ServerEdit_SelectedIndexChanged(object sender, EventArgs e) {
            if (ServerEdit.SelectedItem != null) {
                ServiceModelConnection.ServerUri = new Uri(((Server) ServerEdit.SelectedItem).Address);
            }
            SolutionsEdit.SelectedItem = null;
            SolutionsEdit.Items.Clear();
            _solutionListIsLoaded = false;
            ValidateForm();
        }

        private void ExpandButton_Click(object sender, EventArgs e) {
            Expand();
        }

        /// <summary>
        /// The dialog gets the cached list. On OK the list is read again from configuration, not
        /// taken from the dialog, and then the server box is rebuilt.
        /// </summary>
        private void ServerEdit_Button_Click(object sender, EventArgs e) {
            var serverLookupForm = new ServerLookupForm(ServiceModelConnection, ServerSettingsList) {
                StartPosition = FormStartPosition.CenterParent
            };
            if (serverLookupForm.ShowDialog() == DialogResult.OK) {
                _serverSettingsList = ServerList.FromConfig();
                InitilizeServerEdit();
            }
        }

        private void UserNameEdit_TextChanged(object sender, EventArgs e) {
            ValidateForm();
        }

        /// <summary>
        /// The solution list is fetched here at most once per selected server. Later clicks reuse
        /// it until the server changes.
        /// </summary>
        private void SolutionsEdit_MouseClick(object sender, MouseEventArgs e) {
            if (ServerEdit.SelectedItem == null || _solutionListIsLoaded) {
                return;
            }
            FillSolutionList(UserNameEdit.Text);
        }

        private void DoLoginButton_Click(object sender, EventArgs e) {
            Login();
        }

        private void UserPasswordEdit_TextChanged(object sender, EventArgs e) {
            ValidateForm();
        }

        /// <summary>
        /// Logs the login, server and solution, but not the password. It then runs
        /// ServiceModelConnection.Login through Waiting.ShowMask, whose bool result chooses the
        /// branch. The button and the Enter key call this only when login is enabled, so
        /// SolutionsEdit.SelectedItem is not null here.
        /// </summary>
        private void Login()
        {
            string login = UserNameEdit.Text;
            string password = UserPasswordEdit.Text;
            var server = (Server)ServerEdit.SelectedItem;
            string solution = SolutionsEdit.SelectedItem.ToString();
            Logger.ErrorLog(string.Format(
                    "Login started. Login:\n{0}\n Server:\n{1}\n Solution:\n{2}\n", login, server, solution),
                    string.Empty);
            if (Waiting.ShowMask(this, () => ServiceModelConnection.Login(login, password, server, solution))) {
                Logger.ErrorLog("Login success.", string.Empty);
                // The thread culture and UI culture follow the user's Culture. The active document
                // is added to OpenDocuments with a new Template if its full name is not yet a key.
                System.Threading.Thread.CurrentThread.CurrentCulture = ServiceModelConnection.User.Culture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = ServiceModelConnection.User.Culture;
                DialogResult = DialogResult.OK;
                Dictionary<string, Template> openDocuments = Globals.ThisAddIn.OpenDocuments;
                string activeFilename = Globals.ThisAddIn.Application.ActiveDocument.FullName;
                if (!openDocuments.ContainsKey(activeFilename)) {
                    openDocuments.Add(activeFilename, new Template());
                }
                Globals.ThisAddIn.ReportConnection = ServiceModelConnection.GetReportConnection(login, password);
                } else {
                    Logger.ErrorLog("Login failed.", string.Empty);
                    // Abort marks a failed login, as distinct from Cancel, which Escape and the
                    // Exit button set.
                    DialogResult = DialogResult.Abort;
                }
            Logger.ErrorLog("Login ended.", string.Empty);
        }

        /// <summary>
        /// Order matters: selecting a server clears the solution box, and the seeding step checks
        /// ServerEdit.Text, so InitilizeServerEdit must run before InitilizeSolutionsEdit.
        /// </summary>
        private void Login_Load(object sender, EventArgs e) {
            LocalizeForm();
            UserNameEdit.Text = ServiceModelConnection.User.Name;
            InitilizeServerEdit();
            InitilizeSolutionsEdit();
        }

        /// <summary>
        /// Focus goes to the password when a user name is already filled in. Expanded is set to
        /// false before ValidateForm runs, so it stays collapsed only if the selection is already
        /// complete.
        /// </summary>
        private void LoginForm_Shown(object sender, EventArgs e) {
            if (!string.IsNullOrEmpty(UserNameEdit.Text)) {
                UserPasswordEdit.Focus();
            }
            else {
                UserNameEdit.Focus();
            }
            Expanded = false;
            ValidateForm();
        }

        /// <summary>
        /// KeyPreview is on, so the form sees Enter and Escape before the focused control does.
        /// Enter logs in only when the login button is enabled.
        /// </summary>
        private void LoginForm_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyData == Keys.Return) {
                if (DoLoginButton.Enabled) {
                    Login();
                    e.Handled = true;
                    return;
                }
            }
            if (e.KeyData == Keys.Escape) {
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Each caption is looked up under "LoginForm." plus a suffix; for example, "Caption"
        /// becomes the key "LoginForm.Caption".
        /// </summary>
        protected override void LocalizeForm() {
            base.LocalizeForm();
            Func<string, string> localizer = (resource) => {
                string resourceKey = "LoginForm." + resource;
                return new LocalizableString("Norlelia.Tools.MSWordReportDesigner",
                    resourceKey).ToString();
            };
            Text = localizer("Caption");
            NameCaption.Text = localizer("UserName.Caption");
            UserPasswordCaption.Text = localizer("UserPassword.Caption");
            ServerCaption.Text = localizer("ServerCaption.Caption");
            SolutionCaption.Text = localizer("Solutions.Caption");
            DoLoginButton.Text = localizer("DoLoginButton.Caption");
            ExitButton.Text = localizer("ExitButton.Caption");
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates, places and wires the controls. Both buttons carry a DialogResult, so a click
        /// also sets the form's result.
        /// </summary>
        private void InitializeComponent() {
            UserNameEdit = new TextBox();
            UserPasswordEdit = new TextBox();
            ServerEdit = new ComboBox();
            ServerEdit_Button = new Button();
            SolutionsEdit = new ComboBox();
            DoLoginButton = new Button();
            ExitButton = new Button();
            NameCaption = new Label();
            UserPasswordCaption = new Label();
            ServerCaption = new Label();
            SolutionCaption = new Label();
            SuspendLayout();
            // UserNameEdit
            UserNameEdit.Location = new Point(100, 12);
            UserNameEdit.Name = "UserNameEdit";
            UserNameEdit.Size = new Size(230, 20);
            UserNameEdit.TabIndex = 0;
            UserNameEdit.TextChanged += UserNameEdit_TextChanged;
            // UserPasswordEdit
            UserPasswordEdit.Location = new Point(100, 38);
            UserPasswordEdit.Name = "UserPasswordEdit";
            UserPasswordEdit.PasswordChar = '*';
            UserPasswordEdit.Size = new Size(230, 20);
            UserPasswordEdit.TabIndex = 1;
            UserPasswordEdit.TextChanged += UserPasswordEdit_TextChanged;
            // ServerEdit
            ServerEdit.DropDownStyle = ComboBoxStyle.DropDownList;
            ServerEdit.FormattingEnabled = true;
            ServerEdit.Location = new Point(100, 83);
            ServerEdit.Name = "ServerEdit";
            ServerEdit.Size = new Size(208, 21);
            ServerEdit.TabIndex = 2;
            ServerEdit.SelectedIndexChanged += ServerEdit_SelectedIndexChanged;
            // ServerEdit_Button
            ServerEdit_Button.Location = new Point(308, 82);
            ServerEdit_Button.Name = "ServerEdit_Button";
            ServerEdit_Button.Size = new Size(22, 23);
            ServerEdit_Button.TabIndex = 3;
            ServerEdit_Button.Text = "+";
            ServerEdit_Button.UseVisualStyleBackColor = true;
            ServerEdit_Button.Click += ServerEdit_Button_Click;
            // SolutionsEdit
            SolutionsEdit.DropDownStyle = ComboBoxStyle.DropDownList;
            SolutionsEdit.FormattingEnabled = true;
            SolutionsEdit.Location = new Point(100, 110);
            SolutionsEdit.Name = "SolutionsEdit";
            SolutionsEdit.Size = new Size(230, 21);
            SolutionsEdit.TabIndex = 4;
            SolutionsEdit.SelectedValueChanged += SolutionsEdit_SelectedValueChanged;
            SolutionsEdit.MouseClick += SolutionsEdit_MouseClick;
            // DoLoginButton
            DoLoginButton.DialogResult = DialogResult.OK;
            DoLoginButton.Location = new Point(136, 146);
            DoLoginButton.Name = "DoLoginButton";
            DoLoginButton.Size = new Size(90, 23);
            DoLoginButton.TabIndex = 5;
            DoLoginButton.Text = "DoLoginButton";
            DoLoginButton.UseVisualStyleBackColor = true;
            DoLoginButton.Click += DoLoginButton_Click;
            // ExitButton
            ExitButton.DialogResult = DialogResult.Cancel;
            ExitButton.Location = new Point(241, 146);
            ExitButton.Name = "ExitButton";
            ExitButton.Size = new Size(90, 23);
            ExitButton.TabIndex = 6;
            ExitButton.Text = "ExitButton";
            ExitButton.UseVisualStyleBackColor = true;
            // NameCaption
            NameCaption.Anchor = AnchorStyles.Left;
            NameCaption.Location = new Point(8, 15);
            NameCaption.Name = "NameCaption";
            NameCaption.Size = new Size(90, 13);
            NameCaption.TabIndex = 7;
            NameCaption.Text = "NameCaption";
            NameCaption.TextAlign = ContentAlignment.MiddleLeft;
            // UserPasswordCaption
            UserPasswordCaption.Anchor = AnchorStyles.Left;
            UserPasswordCaption.Location = new Point(8, 41);
            UserPasswordCaption.Name = "UserPasswordCaption";
            UserPasswordCaption.Size = new Size(90, 13);
            UserPasswordCaption.TabIndex = 8;
            UserPasswordCaption.Text = "PasswordCaption";
            UserPasswordCaption.TextAlign = ContentAlignment.MiddleLeft;
            // ServerCaption
            ServerCaption.Anchor = AnchorStyles.Left;
            ServerCaption.Location = new Point(8, 87);
            ServerCaption.Name = "ServerCaption";
            ServerCaption.Size = new Size(90, 13);
            ServerCaption.TabIndex = 9;
            ServerCaption.Text = "ServerCaption";
            ServerCaption.TextAlign = ContentAlignment.MiddleLeft;
            // SolutionCaption
            SolutionCaption.Anchor = AnchorStyles.Left;
            SolutionCaption.Location = new Point(8, 113);
            SolutionCaption.Name = "SolutionCaption";
            SolutionCaption.Size = new Size(90, 13);
            SolutionCaption.TabIndex = 10;
            SolutionCaption.Text = "SolutionCaption";
            SolutionCaption.TextAlign = ContentAlignment.MiddleLeft;
            // LoginForm
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.Control;
            ClientSize = new Size(342, 183);
            Controls.Add(SolutionCaption);
            Controls.Add(ServerCaption);
            Controls.Add(UserPasswordCaption);
            Controls.Add(NameCaption);
            Controls.Add(ExitButton);
            Controls.Add(DoLoginButton);
            Controls.Add(SolutionsEdit);
            Controls.Add(ServerEdit_Button);
            Controls.Add(ServerEdit);
            Controls.Add(UserPasswordEdit);
            Controls.Add(UserNameEdit);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LoginForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "LoginForm";
            Load += Login_Load;
            Shown += LoginForm_Shown;
            KeyDown += LoginForm_KeyDown;
            ResumeLayout(false);
            PerformLayout();
        }
    }


}
