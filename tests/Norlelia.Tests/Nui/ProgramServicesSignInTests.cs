namespace Norlelia.Tests.Nui
{
	using System;
	using System.IO;
	using System.Net;
	using System.Text;
	using Xunit;

	/// <summary>
	/// The services of 006 in the running program (WebApp/start.sh; NORLELIA_TEST_URL, default http://127.0.0.1:8080/)
	/// without a signed-in user: the program answers the sign-in (401 or the redirect to it) and no service runs.
	/// </summary>
	public class ProgramServicesSignInTests
	{
		private static readonly Uri ServerUri =
			new Uri(Environment.GetEnvironmentVariable("NORLELIA_TEST_URL") ?? "http://127.0.0.1:8080/");

		private static void AssertSignInAnswered(string requestName, string body) {
			var request = WebRequest.CreateHttp(new Uri(ServerUri, "ssp/json/SyncReply/" + requestName));
			request.Method = "POST";
			request.ContentType = "application/json";
			request.AllowAutoRedirect = false;
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			using (Stream stream = request.GetRequestStream()) {
				stream.Write(bytes, 0, bytes.Length);
			}
			HttpWebResponse response;
			try {
				response = (HttpWebResponse)request.GetResponse();
			} catch (WebException e) when (e.Response != null) {
				response = (HttpWebResponse)e.Response;
			}
			using (response)
			using (var reader = new StreamReader(response.GetResponseStream())) {
				string text = reader.ReadToEnd();
				if (response.StatusCode != HttpStatusCode.Unauthorized) {
					Assert.Equal(HttpStatusCode.Found, response.StatusCode);
					Assert.StartsWith("/ServiceModel/AuthService.svc/Login?ReturnUrl=",
						new Uri(ServerUri, response.Headers["Location"]).PathAndQuery);
				}
				// No answer of a service: neither its response nor the error the handler writes when a service fails.
				Assert.DoesNotContain("success", text, StringComparison.OrdinalIgnoreCase);
				Assert.DoesNotContain("responseStatus", text);
			}
		}

		[Fact]
		public void AnonymousServiceRequestsAnswerTheSignInAndRunNothing() {
			AssertSignInAnswered("SelectQuery", "{\"RootSchemaName\":\"Contact\"}");
			AssertSignInAnswered("SchemaDesignerRequest", "{\"RefreshClientUnitSchemaItems\":true}");
		}
	}
}
