// Stand-in for the maker's Word reporting design-service client (Norlelia.Reporting.Word.DesignServiceClient):
// signs in to the program over HTTP (the AuthService login the other clients use, or cookies from a single
// sign-on) and calls the Word report design service under /ServiceModel/WordReportingDesignService.svc.
namespace Norlelia.Reporting.Word.DesignServiceClient
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Net.Http;
	using System.Text;
	using System.Threading.Tasks;
	using Newtonsoft.Json;

	/// <summary>
	/// HTTP client of the program's Word report design service.
	/// </summary>
	public class WordReportingDesignServiceClient : IDisposable
	{
		private const string LoginPath = "ServiceModel/AuthService.svc/Login";
		private const string ServicePath = "ServiceModel/WordReportingDesignService.svc/";
		private readonly ILogger _logger;
		private CookieContainer _cookies = new CookieContainer();
		private HttpClient _httpClient;
		private Uri _serverUri;

		public WordReportingDesignServiceClient(ILogger logger) {
			_logger = logger;
		}

		public string AuthCookieName { get; set; }

		public string CsrfCookieName { get; set; }

		public string CsrfHeaderName { get; set; }

		private HttpClient Client {
			get {
				if (_httpClient == null) {
					_httpClient = new HttpClient(new HttpClientHandler { CookieContainer = _cookies }) {
						BaseAddress = _serverUri
					};
				}
				return _httpClient;
			}
		}

		private static Uri WithSlash(Uri serverUri) {
			string address = serverUri.OriginalString;
			return new Uri(address.EndsWith("/") ? address : address + "/");
		}

		/// <summary>
		/// Signs in; true when the server answered OK and set the authentication cookie (AuthCookieName).
		/// </summary>
		public bool Login(Uri serverUri, string userName, string userPassword, bool use2FA, string code2FA) {
			_serverUri = WithSlash(serverUri);
			_cookies = new CookieContainer();
			_httpClient = null;
			string body = JsonConvert.SerializeObject(new {
				UserName = userName,
				UserPassword = userPassword,
				TwoFactorCode = use2FA ? code2FA : null
			});
			HttpResponseMessage response = Client.PostAsync(LoginPath,
				new StringContent(body, Encoding.UTF8, "application/json")).Result;
			if (!response.IsSuccessStatusCode) {
				throw new SellezoRequestException(string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase));
			}
			return HasAuthCookie();
		}

		/// <summary>
		/// Uses the cookies of a single sign-on; true when they hold the authentication cookie.
		/// </summary>
		public bool InitializeFromCookies(Uri serverUri, CookieContainer cookieContainer, string cookieHeader,
				IEnumerable<Cookie> cookies) {
			_serverUri = WithSlash(serverUri);
			_cookies = cookieContainer ?? new CookieContainer();
			_httpClient = null;
			return HasAuthCookie();
		}

		private bool HasAuthCookie() {
			CookieCollection cookies = _cookies.GetCookies(_serverUri);
			return !string.IsNullOrEmpty(AuthCookieName) && cookies.Cast<Cookie>().Any(cookie => cookie.Name == AuthCookieName);
		}

		private HttpRequestMessage CreateRequest(HttpMethod method, string operation) {
			var request = new HttpRequestMessage(method, ServicePath + operation);
			if (!string.IsNullOrEmpty(CsrfCookieName) && !string.IsNullOrEmpty(CsrfHeaderName)) {
				Cookie csrf = _cookies.GetCookies(_serverUri).Cast<Cookie>().FirstOrDefault(c => c.Name == CsrfCookieName);
				if (csrf != null) {
					request.Headers.Add(CsrfHeaderName, csrf.Value);
				}
			}
			return request;
		}

		private async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request) {
			if (_serverUri == null) {
				throw new SellezoRequestException("Not signed in");
			}
			HttpResponseMessage response = await Client.SendAsync(request).ConfigureAwait(false);
			if (!response.IsSuccessStatusCode) {
				string message = string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
				_logger.ErrorLog(message, request.RequestUri.ToString());
				throw new SellezoRequestException(message);
			}
			return response;
		}

		private async Task<T> GetJsonAsync<T>(string operation) {
			HttpResponseMessage response = await SendAsync(CreateRequest(HttpMethod.Get, operation)).ConfigureAwait(false);
			string json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
			return JsonConvert.DeserializeObject<T>(json);
		}

		public Task<IEnumerable<WordReportMainInfoDto>> GetWordReportMainInfoCollection() {
			return GetJsonAsync<IEnumerable<WordReportMainInfoDto>>("GetWordReportMainInfoCollection");
		}

		public Task<WordReportSettingsDto> GetWordReportSettings(Guid reportId) {
			return GetJsonAsync<WordReportSettingsDto>("GetWordReportSettings?reportId=" + reportId);
		}

		public async Task<Stream> GetWordReportTemplateStream(Guid reportId) {
			HttpResponseMessage response = await SendAsync(CreateRequest(HttpMethod.Get,
				"GetWordReportTemplate?reportId=" + reportId)).ConfigureAwait(false);
			return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
		}

		public async Task<BaseResponse> SaveWordReportTemplate(Guid reportId, Stream stream) {
			HttpRequestMessage request = CreateRequest(HttpMethod.Post, "SaveWordReportTemplate?reportId=" + reportId);
			request.Content = new StreamContent(stream);
			HttpResponseMessage response = await SendAsync(request).ConfigureAwait(false);
			string json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
			return JsonConvert.DeserializeObject<BaseResponse>(json);
		}

		public void Dispose() {
			if (_httpClient != null) {
				_httpClient.Dispose();
				_httpClient = null;
			}
		}
	}
}
