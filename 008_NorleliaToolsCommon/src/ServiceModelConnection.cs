/*
 * Connects a WinForms tool to the application server through the base client connection, turning
 * connection and login failures into localized message boxes instead of exceptions. The
 * constructor loads the per-user executable configuration, initializes the general resource
 * storage from its "norlelia" section group, and attaches handlers to the static Application
 * events so unhandled thread exceptions show a dialog and thread exit closes the connection.
 * GetWorkspaces and Login report failures as null or false, and a successful Login stores the
 * user's details. ShowLoginForm repeatedly shows a single lazily created LoginForm that is given
 * this connection.
 */
namespace Norlelia.Tools.Common
{
	using System;
	using System.ServiceModel;
	using System.Net;
	using System.Threading;
	using System.Windows.Forms;
	using System.Configuration;
	using Norlelia.Core;
	using Norlelia.Common;
	using Norlelia.Core.ServiceModelClient;

	/// <summary>
	/// Подключение к серверу приложения через ServiceModel.
	/// </summary>
	[Serializable]
	public class ServiceModelConnection : ClientConnection, IServiceModelConnection {

		#region Constants: Private

		/// <summary>
		/// Путь к сервису обращения к серверу.
		/// </summary>
		private const string ServicePath = "/ServiceModel/";

		/// <summary>
		/// Путь к сервису пользователей.
		/// </summary>
		private const string UserServiceName = "UserService";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Each field is created on first access through its property and reused afterwards.
		/// </summary>
		private LoginForm _loginForm;
		private UserSettings _user;

		#endregion

		#region Properties: Private

		/// <summary>
		/// The form is built once with this connection, so every call to ShowLoginForm shows the
		/// same instance.
		/// </summary>
		private LoginForm LoginForm {
			get {
				if (_loginForm == null) {
					_loginForm = new LoginForm(this);
				}
				return _loginForm;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Данные о пользователе.
		/// </summary>
		public UserSettings User {
			get {
				if (_user == null) {
					_user = new UserSettings();
				}
				return _user;
			}
		}

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Конструктор.
		/// </summary>
		public ServiceModelConnection() {
			// The PerUserRoamingAndLocal level merges the machine, roaming-user and local-user
			// configuration files.
			Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
			Initialize(configuration);
			Application.ThreadException += new ThreadExceptionEventHandler(ApplicationThreadException);
			Application.ThreadExit += new EventHandler(ApplicationThreadExit);
		}

		#endregion
		
		#region Methods: Private

		private void ApplicationThreadExit(object sender, EventArgs e) {
			CloseConnection();
		}

		private void ApplicationThreadException(object sender, ThreadExceptionEventArgs e) {
			// Network-level failures get the server-not-found text under the login caption; every
			// other exception shows its own message under the error caption.
			if (e.Exception is EndpointNotFoundException || e.Exception is WebException) {
				MessageBox.Show((string)new LocalizableString("Norlelia.Tools.Common",
					"ServerNotFound"), (string)new LocalizableString("Norlelia.Tools.Common",
					"LoginFault.Caption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			} else if (e.Exception is ServiceActivationException) {
				MessageBox.Show(e.Exception.Message, (string)new LocalizableString("Norlelia.Tools.Common",
					"ErrorMessage.Caption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			} else {
				MessageBox.Show(e.Exception.Message, (string)new LocalizableString("Norlelia.Tools.Common",
					"ErrorMessage.Caption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Инициализирует хранилище ресурсов на основании конфигурации.
		/// </summary>
		private void Initialize(Configuration configuration) {
			// The configuration must contain a "norlelia" section group of this type; otherwise
			// the cast gives null and the next statement fails.
			var norleliaSectionGroup =
				configuration.SectionGroups["norlelia"] as AppConfigurationSectionGroup;
			// This cast throws InvalidCastException if the group has a different type.
			var resourcesConfigurationSectionGroup =
				(ResourceConfigurationSectionGroup)norleliaSectionGroup.ResourcesConfigurationSectionGroup;
			// The configured directory and the application's base directory are passed to
			// MakeAbsolutePath, and the result is written back into the section before the storage
			// is initialized from it.
			resourcesConfigurationSectionGroup.GeneralSettingsSection.ResourceDirectory =
				FileUtilities.MakeAbsolutePath(
					AppDomain.CurrentDomain.BaseDirectory,
					resourcesConfigurationSectionGroup.GeneralSettingsSection.ResourceDirectory);
			GeneralResourceStorage.Initialize(resourcesConfigurationSectionGroup);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Only WebException is caught; the user sees a dialog and the caller receives null, so
		/// callers must check for it.
		/// </summary>
		public override string[] GetWorkspaces(Uri serviceUri) {
			try {
				return base.GetWorkspaces(serviceUri);
			} catch (WebException) {
				MessageBox.Show((string)new LocalizableString("Norlelia.Tools.Common",
					"ServerNotFound"), (string)new LocalizableString("Norlelia.Tools.Common",
					"ErrorMessage.Caption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return null;
		}


		public bool Login(string userName, string userPassword, Server server, string workspaceName) {
			bool result = false;
			try {
				// An invalid server address makes the Uri constructor throw UriFormatException,
				// which is not caught here.
				result = this.Login(new Uri(server.Address), userName, userPassword, workspaceName);
			} catch (WebException e) {
				// When a response exists, it is cast to HttpWebResponse and only a 401 status
				// shows a dialog; any other status returns false silently.
				if (e.Response != null) {
					if (((HttpWebResponse)(e.Response)).StatusCode == HttpStatusCode.Unauthorized) {
						MessageBox.Show((string)new LocalizableString("Norlelia.Tools.Common",
							"LoginFault.Description"), (string)new LocalizableString("Norlelia.Tools.Common",
							"LoginFault.Caption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				} else if (e.InnerException is System.Net.Sockets.SocketException) {
					MessageBox.Show((string)new LocalizableString("Norlelia.Tools.Common",
						"ServerNotFound"), (string)new LocalizableString("Norlelia.Tools.Common",
						"LoginFault.Caption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				} else {
					MessageBox.Show(e.Message, (string)new LocalizableString("Norlelia.Tools.Common",
						"LoginFault.Caption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			// User settings are saved only after a successful login, and the culture is read from
			// resource storage at that moment.
			if (result) {
				User.Name = userName;
				User.WorkspaceName = workspaceName;
				User.Culture = GeneralResourceStorage.CurrentCulture;
				User.ServerName = server.Name;
				User.Save();
			}
			return result;
		}

		public DialogResult ShowLoginForm() {
			DialogResult result = DialogResult.None;
			// Cancel returns at once; OK ends the loop; any other dialog result shows the form
			// again.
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
}
