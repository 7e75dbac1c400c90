/*
 * Wraps a data service context so that, when the session option is on, every outgoing request
 * first logs in to the server's authentication service and carries the session cookies from that
 * login. The constructor hooks SendingRequest and, in that mode, requires network credentials. The
 * handler derives the login address from the context's base URI through QualeTorBaseUri and
 * AuthServiceUri, posts the credentials as JSON and attaches the new cookie container to the
 * request.
 */
namespace Norlelia.Tools.MSWordReportDesigner.QualeTorServiceReference
{
	#region Using Directives

	using System;
	using System.IO;
	using System.Xml.Linq;
	using System.Net;
	using System.Collections.Generic;
	using System.Data.Services.Client;
	using Newtonsoft.Json;
	using Norlelia.Common;

	#endregion

	#region Class: DataServiceContextHelper
	public class DataServiceContextHelper {

		#region Fields: Private
		private readonly XNamespace _propertiesNodeNamespace;
		private readonly Dictionary<object, HashSet<string>> _trackingEntities;
		#endregion

		#region Constructor: Public

		public DataServiceContextHelper(DataServiceContext context, bool useSessionForPerformanceImproving = false) {
			_trackingEntities = new Dictionary<object, HashSet<string>>();
			_propertiesNodeNamespace =
				"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
			context.SendingRequest += ContextSendingRequest;
			_dataServiceContext = context;
			// TryLogin needs the plain user name and password, so other credential types are
			// rejected here rather than at the first request.
			if (useSessionForPerformanceImproving) {
				Credentials = context.Credentials as NetworkCredential;
				if (Credentials == null) {
					throw new InvalidObjectStateException("DataServiceContext.Credentials property must be initialized by instance of System.Net.NetworkCredential");
				}
			}
			_useSessionForPerformanceImproving = useSessionForPerformanceImproving;
		}
		#endregion

		#region Properties: Public
		public NetworkCredential Credentials { get; set; }
		private readonly DataServiceContext _dataServiceContext;
		private readonly bool _useSessionForPerformanceImproving;
		private CookieContainer _cookieContainer;
		private string _qualeTorBaseUri;
		public string QualeTorBaseUri {
			get {
				if (string.IsNullOrEmpty(_qualeTorBaseUri)) {
					const string serviceModelSuffix = @"ServiceModel/";
					// Ordinal search for the first "ServiceModel/"; a position below 1 means it is
					// absent (-1) or at the very start, and both throw. The result is cached, so
					// later changes to the context's base URI are not seen.
					int serviceModelPosition = _dataServiceContext.BaseUri.OriginalString.IndexOf(serviceModelSuffix,
																								StringComparison.Ordinal);
					if (serviceModelPosition < 1) {
						throw new InvalidObjectStateException("Could not initialize QualeTorBaseUri");
					}
					_qualeTorBaseUri = _dataServiceContext.BaseUri.OriginalString.Substring(0, serviceModelPosition);
				}
				return _qualeTorBaseUri;
			}
			set {
				_qualeTorBaseUri = value;
			}
		}
		private string _authServiceUri;
		public string AuthServiceUri {
			get {
				// Recomputed on every read, replacing any value set. Example: a base ending
				// "…/app/0/" loses its trailing slash to give "…/app/0", then everything from the
				// last slash to give "…/app", and the auth path is appended.
				_authServiceUri = QualeTorBaseUri;
				_authServiceUri = _authServiceUri.Remove(_authServiceUri.Length - 1);
				_authServiceUri = _authServiceUri.Remove(_authServiceUri.LastIndexOf("/"));
				_authServiceUri += @"/ServiceModel/AuthService.svc/Login";
				return _authServiceUri;
			}
			set {
				_authServiceUri = value;
			}
		}
		#endregion

		#region Methods: Private
		private bool TryLogin(string userName, string userPassword) {
			var loginWebRequest = WebRequest.Create(AuthServiceUri) as HttpWebRequest;
			loginWebRequest.Method = "POST";
			loginWebRequest.ContentType = "application/json";
			// A new container for each login, so each request carries only the cookies from its
			// own login response.
			_cookieContainer = new CookieContainer();
			loginWebRequest.CookieContainer = _cookieContainer;

			using (var stream = loginWebRequest.GetRequestStream()) {
				using (var writer = new StreamWriter(stream)) {
					// JsonConvert.ToString quotes and escapes the name and password; workspace,
					// time zone offset and language are sent as fixed values.
					writer.Write (@"{
										""UserName"":" + JsonConvert.ToString(userName) + @",
										""UserPassword"":" + JsonConvert.ToString(userPassword) + @",
										""WorkspaceName"":""Default"",
										""TimeZoneOffset"":0,
										""Language"":""Ru-ru""
										}");
				}
			}
			// Error statuses make GetResponse throw WebException, which propagates out of the
			// SendingRequest handler.
			using (var response = (HttpWebResponse)loginWebRequest.GetResponse()) {
				return response.StatusCode == HttpStatusCode.OK;
			}
		}

		#endregion

		#region Methods: Private

		private void ContextSendingRequest(object sender, SendingRequestEventArgs e) {
			if (!_useSessionForPerformanceImproving) {
				return;
			}
			if (TryLogin(Credentials.UserName, Credentials.Password)) {
				((HttpWebRequest)e.Request).CookieContainer = _cookieContainer;
			}
		}
		#endregion

	}
	#endregion

}
