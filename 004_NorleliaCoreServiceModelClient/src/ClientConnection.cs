/*
 * Keeps one authenticated channel to the user service and rebuilds it on demand. Login stores the
 * credentials and signs in through an AuthServiceClient, then opens a UserServiceClient at the
 * workspace's user-service address with the session cookies. Each read of UserService checks the
 * channel and pings the server, and signs in again with the stored credentials when the channel is
 * closed, missing or unresponsive. CloseConnection releases the channel, so the next read of
 * UserService signs in again.
 */
namespace Norlelia.Core.ServiceModelClient
{
	using System;
	using System.ServiceModel;
	using System.ServiceModel.Channels;
	using Norlelia.Core.ServiceModelContract;

	/// <summary>Установка соединения с WCF-сервисом Norlelia</summary>
	[Serializable]
	public class ClientConnection : IClientConnection
	{

		#region Constants

		private const string ServicePath = "/ServiceModel/";
		private const string UserServiceName = "UserService";

		#endregion

		/// <summary>
		/// Credentials are kept after Login so that InsureConnection can sign in again without
		/// asking the caller.
		/// </summary>
		private string _userName;
		private string _userPassword;
		private string _workspaceName;

		#region Fields: Private

		private Uri _serverUri;
		private UserServiceClient _userService;

		#endregion

		private readonly AuthServiceClient _authService = new AuthServiceClient();

		#region Properties: Public

		public virtual Uri ServerUri
		{
			get {
				return _serverUri;
			}

			set {
				_serverUri = value;
				// Passing the URI on lets the auth service reset its session whenever the server
				// changes.
				_authService.ServerUri = value;
			}
		}

		public virtual string WorkspaceUri
		{
			get {
				if (string.IsNullOrEmpty(_authService.WorkspacePath)) {
					return null;
				}
				// The server's path is replaced by the workspace path, so only scheme, host and
				// port come from ServerUri.
				return new UriBuilder(ServerUri) { Path = _authService.WorkspacePath }.Uri.OriginalString;
			}
		}

		public UserServiceClient UserService
		{
			get {
				// Every read may cost a ping call and, when that fails, a full new login.
				InsureConnection();
				return _userService;
			}
			set {
				_userService = value;
			}
		}

		#endregion

		#region Methods: Private

		private EndpointAddress GetServiceEndPoint()
		{
			// The path is rebuilt from the workspace path, e.g. "/0" gives
			// "/0/ServiceModel/UserService.svc" on the server's host.
			Uri uri = new UriBuilder(ServerUri) { Path = _authService.WorkspacePath + ServicePath + UserServiceName + ".svc" }.Uri;
			return new EndpointAddress(uri, new AddressHeader[0]);
		}

		/// <summary>
		/// Picks the endpoint configuration name by scheme: "UserServiceHttpsEndPoint" for https,
		/// otherwise "UserServiceHttpEndPoint".
		/// </summary>
		private string UserServiceEndPointName()
		{
			var uriBuilder = new UriBuilder(ServerUri);
			Uri uri = uriBuilder.Uri;
			if (uri.Scheme == "https") {
				return UserServiceName + "HttpsEndPoint";
			}
			return UserServiceName + "HttpEndPoint";
		}

		private bool LoginInternal()
		{
			_authService.Cookie = null;
			_authService.WorkspacePath = null;
			// A failed login does not go on to build the channel.
			if (!_authService.Login(new AuthToken() { UserName = _userName, UserPassword = _userPassword, WorkspaceName = _workspaceName, TimeZoneOffset = 0 })) {
				return false;
			}
			EndpointAddress endPointAddress = GetServiceEndPoint();
			string endPointName = UserServiceEndPointName();
			// With no binding from a subclass, the endpoint is set up from configuration by name;
			// a binding, when given, overrides configuration.
			Binding binding = GetUserServiceBinding(endPointName, endPointAddress);
			if (binding == null) {
				_userService = new UserServiceClient(endPointName, endPointAddress, _authService.Cookie);
			} else {
				_userService = new UserServiceClient(binding, endPointAddress, _authService.Cookie);
			}
			_userService.Open();
			return true;
		}

		private void InsureConnection()
		{
			// The conditions short-circuit, so the ping is only sent when an open channel and a
			// cookie already exist.
			if (_userService == null || _userService.State != CommunicationState.Opened || _authService.Cookie == null
				|| !_userService.TryPing()) {
				LoginInternal();
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Returning null makes LoginInternal fall back to the named endpoint configuration;
		/// subclasses override this to supply a binding in code.
		/// </summary>
		protected virtual Binding GetUserServiceBinding(string userServiceEndPointName, EndpointAddress endpointAddress)
		{
			return null;
		}

		#endregion

		#region Methods: Public

		/// <summary>Получает перечень доступных рабочих пространств.</summary>
		/// <param name="serverUri">Адрес сервера</param>
		/// <returns>Массив имён рабочих пространств.</returns>
		public virtual string[] GetWorkspaces(Uri serverUri)
		{
			return AuthServiceClient.GetWorkspaces(serverUri);
		}

		/// <summary>Устанавливает соединение с WCF-сервисом.</summary>
		/// <param name="serverUri">Адрес сервера</param>
		/// <param name="userName">Логин пользователя</param>
		/// <param name="userPassword">Пароль пользователя</param>
		/// <param name="workspaceName">Рабочее пространство</param>
		public virtual bool Login(Uri serverUri, string userName, string userPassword, string workspaceName) {
			ServerUri = serverUri;
			_userName = userName;
			_userPassword = userPassword;
			_workspaceName = workspaceName;
			// Returns false when no session was obtained; other failures surface as exceptions.
			return LoginInternal();
		}

		/// <summary>Закрывает соединение с WCF-сервисом.</summary>
		public void CloseConnection()
		{
			try {
				if (_userService != null && _userService.State == CommunicationState.Opened) {
					_userService.Close();
				}
			} catch (CommunicationException) {
				// A channel that fails to close is aborted, and the field is cleared in every case
				// so the next UserService access reconnects.
				if (_userService != null) {
					_userService.Abort();
				}
			} finally {
				_userService = null;
			}
		}
		#endregion


	}
}
