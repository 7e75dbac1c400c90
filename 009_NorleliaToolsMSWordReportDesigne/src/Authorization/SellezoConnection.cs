/*
 * Holds the signed-in link to the report server and the dialogs around it. The constructor loads
 * the per-user configuration, sets up localized resources, takes the UI culture from Word's
 * language and attaches process-wide exception and thread-exit handlers. Login and LoginWithSso
 * each dispose any previous WordReportingDesignServiceClient and build a new one with the server's
 * cookie and header names. The report methods then forward to whichever client the last login
 * created. Login failures are logged and shown in a message box and return false; a null server in
 * LoginWithSso is the one case that throws.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Norlelia.Common;
using Norlelia.Reporting.Word.DesignServiceClient;
using Norlelia.Tools.MSWordReportDesigner.Common;

namespace Norlelia.Tools.MSWordReportDesigner.Authorization
{
    public class SellezoConnection : ISellezoConnection
    {
        [NonSerialized]
        private LoginForm _loginForm;
        private Uri _serverUri;

        [NonSerialized]
        private UserSettings _user;
        [NonSerialized]
        private Logger _logger;

        /// <summary>
        /// The form is created on first use and then reused, so every ShowLoginForm call shows the
        /// same form instance.
        /// </summary>
        private LoginForm LoginForm {
            get {
                return _loginForm ?? (_loginForm = new LoginForm(this));
            }
        }

        public SellezoConnection()
        {
            // PerUserRoamingAndLocal merges the executable's configuration with the user's roaming
            // and local configuration files.
            var configurationFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            
            Initialize(configurationFile);
            
            // The Word language value is cast to int and used as a culture identifier, so
            // localized strings follow Word's UI language.
            GeneralResourceStorage.CurrentCulture = new CultureInfo((int)Globals.ThisAddIn.Application.Language);

            // These are static Application events, so the handlers stay attached for the life of
            // the process. ThreadExit disposes the client that the last login created.
            Application.ThreadException += ApplicationThreadException;
            Application.ThreadExit += ApplicationThreadExit;
        }

        private WordReportingDesignServiceClient DesignServiceClient { get; set; }

        public virtual Uri ServerUri
        {
            get { 
				return _serverUri;
			} 
			set {
				_serverUri = value; 
			} 
        }

        public UserSettings User {
            get {
                return _user ?? (_user = new UserSettings());
            }
        }

        public Logger Logger {
            get {
                return _logger ?? (_logger = new Logger());
            }
        }

        private void ApplicationThreadExit(object sender, EventArgs e)
        {
            DesignServiceClient?.Dispose();
        }

        private void ApplicationThreadException(object sender, ThreadExceptionEventArgs e) {
            // Network-level failures, meaning the client's request exception or a WebException,
            // get a generic server-not-found message instead of the raw exception text.
            if (e.Exception is SellezoRequestException || e.Exception is WebException) {
                MessageBox.Show(
                    new LocalizableString("Norlelia.Tools.MSWordReportDesigner", 
                        "ServerNotFound"), 
                    new LocalizableString("Norlelia.Tools.MSWordReportDesigner", 
                        "LoginFault.Caption"), 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            
            if (e.Exception != null) {
                MessageBox.Show(e.Exception.Message,
                new LocalizableString("Norlelia.Tools.MSWordReportDesigner", 
                    "ErrorMessage.Caption").ToString(), 
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        private void Initialize(Configuration configuration) {
            // Throws if the "norlelia" section group is absent or of another type. There is no
            // fallback.
            var resourcesConfigurationSectionGroup = 
                (ResourceConfigurationSectionGroup)
                (configuration.SectionGroups["norlelia"] as AppConfigurationSectionGroup)
                .ResourcesConfigurationSectionGroup;
            
            // A relative ResourceDirectory from the configuration is resolved against the add-in's
            // base directory before the resource storage reads it.
            resourcesConfigurationSectionGroup.GeneralSettingsSection.ResourceDirectory = FileUtilities.MakeAbsolutePath(AppDomain.CurrentDomain.BaseDirectory, 
                resourcesConfigurationSectionGroup.GeneralSettingsSection.ResourceDirectory);
            GeneralResourceStorage.Initialize(resourcesConfigurationSectionGroup);
        }

        private void ShowSsoLoginFailedMessage()
        {
            MessageBox.Show(
                new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "LoginForm.SsoLoginFailed"),
                new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "LoginFault.Caption"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }

        /// <summary>
        /// The previous client is disposed and replaced before the attempt, so a failed login also
        /// drops any earlier session.
        /// </summary>
        public bool Login(string userName, string userPassword, Server server, bool use2FA, string code2FA) {
            if (DesignServiceClient != null) {
                DesignServiceClient.Dispose();
            }
            LoggerAdapter loggerAdapter = new LoggerAdapter(Logger);
            DesignServiceClient = new WordReportingDesignServiceClient(loggerAdapter)
            {
                AuthCookieName = server.AuthCookieName,
                CsrfCookieName = server.CsrfCookieName,
                CsrfHeaderName = server.CsrfHeaderName
            };
            bool isLogin = false;
            string exceptionMessage = string.Empty;
            // Exceptions are caught here so their message reaches the user through the dialog
            // below rather than through the ThreadException handler.
            try {
                isLogin = DesignServiceClient.Login(new Uri(server.Address), userName, userPassword, use2FA, code2FA);
            }
            catch (Exception exception) {
                exceptionMessage = exception.Message;
            }
            if (!isLogin) {
                Logger.ErrorLog(exceptionMessage, "");
                MessageBox.Show(exceptionMessage,
                    new LocalizableString("Norlelia.Tools.MSWordReportDesigner", 
                        "LoginFault.Caption").ToString(), 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // Only a successful password login records the user name and culture. User.Save
            // persists them together with the server name.
            User.Name = userName;
            User.Culture = GeneralResourceStorage.CurrentCulture;
            User.ServerName = server.Name;
            User.Save();
            return true;
        }

        public bool LoginWithSso(Server server, LoginSsoResult loginSsoResult) {
            if (server == null) {
                throw new ArgumentNullException(nameof(server));
            }
            
            // A missing result, or one without cookies, is reported as a failed sign-in without
            // contacting the server.
            if (loginSsoResult == null || !loginSsoResult.HasCookies) {
                ShowSsoLoginFailedMessage();
                return false;
            }

            // ServerUri is updated before the client is built, so it points at the new server even
            // if initialization below fails.
            ServerUri = new Uri(server.Address);
            
            if (DesignServiceClient != null) {
                DesignServiceClient.Dispose();
            }
            LoggerAdapter loggerAdapter = new LoggerAdapter(Logger);
            DesignServiceClient = new WordReportingDesignServiceClient(loggerAdapter)
            {
                AuthCookieName = server.AuthCookieName,
                CsrfCookieName = server.CsrfCookieName,
                CsrfHeaderName = server.CsrfHeaderName
            };
            bool isInitialized = false;
            try {
                // The client receives the cookies in all three forms held by LoginSsoResult. An
                // exception is logged with its full text and then treated like a false result.
                isInitialized = DesignServiceClient.InitializeFromCookies(
                        new Uri(server.Address),
                        loginSsoResult.CookieContainer,
                        loginSsoResult.CookieHeader,
                        loginSsoResult.Cookies);
            } catch (Exception exception) {
                Logger.ErrorLog(exception.Message, exception.ToString());
            }

            if (!isInitialized) {
                ShowSsoLoginFailedMessage();
                return false;
            }

            // SSO supplies no user name, so only the server name is stored.
            User.ServerName = server.Name;
            User.Save();
            return true;
        }

        /// <summary>
        /// These wrappers add no logic. Each one awaits the matching call on the client created by
        /// the latest Login or LoginWithSso.
        /// </summary>
        public async Task<System.Collections.Generic.IEnumerable<WordReportMainInfoDto>>
            GetReportsMainInfoCollection() {
            return await DesignServiceClient.GetWordReportMainInfoCollection();            
        }
        
        public async Task<WordReportSettingsDto> GetReportSettings(Guid reportId) {
            return await DesignServiceClient.GetWordReportSettings(reportId);
        }
        
        public async Task<System.IO.Stream> GetReportTemplate(Guid reportId)
        {
            return await DesignServiceClient.GetWordReportTemplateStream(reportId);
        }
        
        public async Task<BaseResponse> SaveReportTemplate(Guid reportId, System.IO.Stream stream)
        {
            return await DesignServiceClient.SaveWordReportTemplate(reportId, stream);
        }

        /// <summary>
        /// The login dialog reopens until it closes with OK or Cancel. Any other result, such as
        /// None or Abort, shows it again.
        /// </summary>
        public DialogResult ShowLoginForm() {
            DialogResult dialogResult = DialogResult.None;
            do {
                dialogResult = LoginForm.ShowDialog();
                if (dialogResult == DialogResult.Cancel) {
                    return dialogResult;
                }
            } while (dialogResult != DialogResult.OK);
            return dialogResult;
        }
    }
}
