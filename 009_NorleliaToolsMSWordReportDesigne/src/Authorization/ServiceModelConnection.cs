/*
 * Connects the report designer to the server. At construction it loads per-user configuration and
 * initializes GeneralResourceStorage, which Login later reads for the culture it saves with the
 * user settings. Login goes through the inherited client connection and turns failures into
 * localized message boxes. Report connections it builds log in again before each request.
 * Unhandled UI-thread exceptions go to one shared handler, and the connection is closed when a UI
 * thread exits.
 */
using System.Configuration;
using Norlelia.Tools.MSWordReportDesigner.QualeTorServiceReference;

namespace Norlelia.Tools.MSWordReportDesigner.Authorization
{
	using System;
	using System.Threading;
	using System.Windows.Forms;
	using System.ServiceModel;
	using System.Net;
	using System.Net.Sockets;
	using System.Data.Services.Client;
	using Norlelia.Common;
	using Norlelia.Tools.MSWordReportDesigner.Common;

	#region Class ServiceModelConnection

	[Serializable]
	public class ServiceModelConnection: Norlelia.Core.ServiceModelClient.ClientConnection, IServiceModelConnection
	{
		#region Constant: Private

		private const string _servicePath = "/ServiceModel/EntityDataService.svc/";

		#endregion

		#region Fields : Private

		private string _errorMessage;
		private LoginForm _loginForm;
		private UserSettings _user;
		private Logger _logger;

		#endregion

		#region Constructors: Public

		public ServiceModelConnection() {
			// PerUserRoamingAndLocal merges the machine, roaming-user and local-user configuration
			// files, so per-user overrides of the norlelia settings are seen.
			System.Configuration.Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
			Initialize(configuration);
			// These are static Application events, so the handlers stay attached for the life of
			// the process and keep this instance reachable.
			Application.ThreadException += ApplicationThreadException;
			Application.ThreadExit += ApplicationThreadExit;
		}

		#endregion

		#region Properties: Private

		private LoginForm LoginForm {
			get {
				// The form gets this connection and is reused by every ShowLoginForm call.
				if (_loginForm == null) {
					_loginForm = new LoginForm(this);
				}
				return _loginForm;
			}
		}

		#endregion

		#region Properties: Public

		public UserSettings User {
			get {
				if (_user == null) {
					_user = new UserSettings();
				}
				return _user;
			}
		}

		public Logger Logger {
			get {
				if (_logger == null) {
					_logger = new Logger();
				}
				return _logger;
			}
		}

		#endregion

		#region Methods: Private

		private void ApplicationThreadExit(Object sender, EventArgs e) {
			CloseConnection();
		}

		/// <summary>
		/// Connection-related exception types get a specific dialog here. Any other exception reaching
		/// this handler is logged and its message is shown.
		/// </summary>
		private void ApplicationThreadException(object sender, ThreadExceptionEventArgs e) {
			// Network-level failures get the server-not-found text; activation errors show the
			// exception's own message and data service client errors a generic text, none of them
			// logged.
			if (e.Exception is EndpointNotFoundException || e.Exception is WebException) {
				MessageBox.Show(new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "ServerNotFound"),
					new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "LoginFault.Caption"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			} else if (e.Exception is ServiceActivationException) {
				MessageBox.Show(e.Exception.Message,
					new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "ErrorMessage.Caption"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			} else if (e.Exception is DataServiceClientException) {
				MessageBox.Show(new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "UnknownConnectionErrorMessage"),
					new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "ErrorMessage.Caption"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			} else {
				Logger.ErrorLog(e.Exception.Message, e.Exception.ToString());
				MessageBox.Show(e.Exception.Message,
					new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "ErrorMessage.Caption"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		/// <summary>
		/// Requires a "norlelia" section group of type AppConfigurationSectionGroup. A relative
		/// ResourceDirectory is resolved against the add-in base directory, not the current
		/// directory, before the resource storage is initialized.
		/// </summary>
		private void Initialize(System.Configuration.Configuration configuration) {
			// The as cast gives null when the group is missing or of another type, and the next
			// line then throws NullReferenceException.
			var appSectionGroup = configuration.SectionGroups["norlelia"] as AppConfigurationSectionGroup;
			var resourcesSectionGroup = (ResourceConfigurationSectionGroup)appSectionGroup.ResourcesConfigurationSectionGroup;
			resourcesSectionGroup.GeneralSettingsSection.ResourceDirectory = FileUtilities.MakeAbsolutePath(
				AppDomain.CurrentDomain.BaseDirectory, resourcesSectionGroup.GeneralSettingsSection.ResourceDirectory);
			GeneralResourceStorage.Initialize(resourcesSectionGroup);
		}
		#endregion

		#region Method: Public

		public override string[] GetWorkspaces(Uri serviceUri) {
			try {
				// Only WebException is handled here: it is logged and shown, and null is returned,
				// so callers must check for null; other exceptions propagate.
				return base.GetWorkspaces(serviceUri);
			} catch (WebException ex) {
				_errorMessage = new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "ServerNotFound");
				Logger.ErrorLog(_errorMessage, ex.Message);
				MessageBox.Show(_errorMessage,
					new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "ErrorMessage.Caption"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
			return null;
		}

		public ReportConnection GetReportConnection(string login, string password) {
			// IgnoreResourceNotFoundException makes a not-found response to a query return empty
			// results instead of throwing.
			ReportConnection reportConnection = new ReportConnection(new Uri(WorkspaceUri + _servicePath)) {
				Credentials = new NetworkCredential(login, password),
				IgnoreResourceNotFoundException = true
			};
			// The helper is not stored, but its subscription to the context's SendingRequest event
			// keeps it alive with the context; with the flag set it posts a login with these
			// credentials before every request.
			new DataServiceContextHelper(reportConnection, true);
			return reportConnection;
		}

		#endregion

		#region Methods: Public

		public bool Login(string userName, string userPassword, Server server, string solutionName) {
			bool result = false;
			try {
				result = Login(new Uri(server.Address), userName, userPassword, solutionName);
			} catch (WebException ex) {
				Logger.ErrorLog(string.Format("Login error message: {0}", ex.Message, ex.StackTrace), "");
				// A 401 response gives the localized wrong-credentials text and any other HTTP
				// response its raw message. With no response, a socket error gives the
				// server-not-found text and anything else the raw message.
				if (ex.Response != null) {
					if (((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.Unauthorized) {
						_errorMessage = new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "LoginFault.Description");
					} else {
						_errorMessage = ex.Message;
					}
				} else {
					if (ex.InnerException is SocketException) {
						_errorMessage = new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "ServerNotFound");
					} else {
						_errorMessage = ex.Message;
					}
				}
				
			} catch (Exception ex) {
				// Any non-web exception becomes a generic connection-error text; only the log
				// keeps its message.
				Logger.ErrorLog(string.Format("Login error message: {0}", ex.Message, ex.StackTrace), "");
				_errorMessage = new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "UnknownConnectionErrorMessage");
			}
			// User settings are saved only on success; on failure the chosen message is logged and
			// shown, and false is returned.
			if (result) {
				User.Name = userName;
				User.SolutionName = solutionName;
				User.Culture = GeneralResourceStorage.CurrentCulture;
				User.ServerName = server.Name;
				User.Save();
			} else {
				Logger.ErrorLog(_errorMessage, "");
				MessageBox.Show(_errorMessage,
					new LocalizableString("Norlelia.Tools.MSWordReportDesigner", "LoginFault.Caption"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
			return result;
		}

		/// <returns><b>DialogResult.OK</b> - if login is success or <b>DialogResult.Cancel</b> - if cancel button has been clicked</returns>
		public DialogResult ShowLoginForm() {
			DialogResult result = DialogResult.None;
			// Results other than OK and Cancel reopen the dialog, so the loop ends only on OK or
			// Cancel.
			do {
				result = LoginForm.ShowDialog();
				if (result == DialogResult.Cancel) {
					return result;
				}
			} while (result != DialogResult.OK);
			return result;
		}

		#endregion
	}

	#endregion
}
