/*
 * Signs a client in to the server's auth service and lists the workspaces it offers. Setting
 * ServerUri derives the login endpoint and drops any earlier session, so it must be set before
 * Login. Login posts the token as JSON, then keeps the Location header as WorkspacePath and the
 * returned cookies in Cookie, which later service calls send. Both requests turn a certificate
 * trust failure into a SecurityException and rethrow every other WebException unchanged.
 */
namespace Norlelia.Core.ServiceModelClient
{
	using System;
	using System.IO;
	using System.Net;
	using System.Security.Authentication;
	using System.Security;
	using System.ServiceModel;
	using Newtonsoft.Json;
	using Norlelia.Common;
	using Norlelia.Core.ServiceModelContract;

	public class AuthServiceClient
	{
		private const string _getWorkspacesPath = "/ServiceModel/AuthService.svc/GetWorkspaces";
		private const string _loginPath = "/ServiceModel/AuthService.svc/Login";
		/// <summary>
		/// Built only by the ServerUri setter, so Login needs ServerUri to be set first.
		/// </summary>
		private Uri _loginUri;
		private Uri _serverUri;

		public AuthServiceClient()
		{
		}

		public WcfCookieCollection Cookie
		{
			get;
			set;
		}

		public string WorkspacePath {
			get;
			set;
		}

		public Uri ServerUri
		{
			get {
				return _serverUri;
			}

			set {
				// Setting the same URI again keeps the current session; only a different URI
				// resets Cookie and WorkspacePath.
				if (_serverUri == value) {
					return;
				}
				_serverUri = value;
				var uriBuilder = new UriBuilder(value);
				string path = uriBuilder.Path;
				if (!string.IsNullOrEmpty(path) && path.EndsWith("/")) {
					path = path.TrimEnd('/');
				}
				uriBuilder.Path = path + _loginPath;
				_loginUri = uriBuilder.Uri;
				Cookie = null;
				WorkspacePath = null;
			}
		}

		public static string[] GetWorkspaces(Uri serverUri)
		{
			var uriBuilder = new UriBuilder(serverUri);
			string path = uriBuilder.Path;
			if (!string.IsNullOrEmpty(path) && path.EndsWith("/")) {
				path = path.TrimEnd('/');
			}
			uriBuilder.Path = path + _getWorkspacesPath;
			// Static and session-free: it POSTs an empty body and reads the reply as a JSON array
			// of workspace names.
			var req = WebRequest.Create(uriBuilder.Uri.OriginalString) as HttpWebRequest;
			req.Method = "POST";
			req.ContentLength = 0;
			try {
				using (WebResponse resp = req.GetResponse()) {
					using (Stream stream = resp.GetResponseStream()) {
						using (var jreader = new JsonTextReader(new StreamReader(stream))) {
							var jserializer = new JsonSerializer();
							return jserializer.Deserialize<string[]>(jreader);
						}
					}
				}
			} catch (WebException ex) {
				if (ex.Status == WebExceptionStatus.TrustFailure) {
					throw new SecurityException(new LocalizableString("Norlelia.Core.ServiceModelClient",
						"AuthServiceClient.Exception.InvalidServerCertificate"), ex);
				}
				throw;
			}
		}

		public bool Login(AuthToken token)
		{
			var cookieContainer = new CookieContainer();
			// Session state is cleared up front, so a failed or throwing login leaves no stale
			// workspace or cookies behind.
			WorkspacePath = null;
			Cookie = new WcfCookieCollection();
			var req = WebRequest.Create(_loginUri.OriginalString) as HttpWebRequest;
			req.Method = "POST";
			req.ContentType = "application/json";
			req.CookieContainer = cookieContainer;
			var jserializer = new JsonSerializer();
			try {
				using (Stream stream = req.GetRequestStream()) {
					using (var writer = new StreamWriter(stream)) {
						jserializer.Serialize(writer, token);
					}
				}
				using (var resp = (HttpWebResponse)req.GetResponse()) {
					if (resp.StatusCode != HttpStatusCode.OK) {
						return false;
					}
					// The Location header holds the workspace path that ClientConnection later
					// joins onto the server address.
					WorkspacePath = resp.Headers[HttpResponseHeader.Location];
					GeneralResourceStorage.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo(
						resp.Headers["X-Norlelia-UserCulture"]);
					// Only cookies the container matches to the server URI are copied, with their
					// name, value and path.
					foreach (System.Net.Cookie cookie in cookieContainer.GetCookies(_serverUri)) {
						Cookie.Add(cookie.Name, cookie.Value, cookie.Path);
					}
				}
			} catch (WebException ex) {
				if (ex.Status == WebExceptionStatus.TrustFailure) {
					throw new SecurityException(new LocalizableString("Norlelia.Core.ServiceModelClient",
						"AuthServiceClient.Exception.InvalidServerCertificate"), ex);
				}
				throw;
			}
			// A 200 reply alone is not enough: the login counts only when a workspace path came
			// back and the cookie string, built through its implicit conversion, is not empty.
			return !string.IsNullOrEmpty(WorkspacePath) && Cookie != null && !string.IsNullOrEmpty(Cookie);
		}
	}
}
