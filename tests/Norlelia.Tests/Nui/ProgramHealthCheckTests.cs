/*
 * Calls the running program's health check over HTTP without signing in and parses the JSON
 * answer. The database ping must pass. The HTTP status must be 200 when the assembly check passed
 * and 503 when it failed.
 */
namespace Norlelia.Tests.Nui
{
	using System;
	using System.IO;
	using System.Net;
	using Newtonsoft.Json.Linq;
	using Xunit;

	/// <summary>
	/// The health check of the running program (WebApp/start.sh; NORLELIA_TEST_URL, default http://127.0.0.1:8080/),
	/// which answers without a user login.
	/// </summary>
	public class ProgramHealthCheckTests
	{
		/// <summary>
		/// The NORLELIA_TEST_URL environment variable overrides the default server base; the
		/// check's path is resolved against it.
		/// </summary>
		private static readonly Uri ServerUri =
			new Uri(Environment.GetEnvironmentVariable("NORLELIA_TEST_URL") ?? "http://127.0.0.1:8080/");

		[Fact]
		public void ProgramReportsItsDatabaseAndAssemblyChecks() {
			var request = WebRequest.CreateHttp(new Uri(ServerUri, "ServiceModel/HealthCheckService.svc/GetHealthStatus"));
			HttpWebResponse response;
			try {
				response = (HttpWebResponse)request.GetResponse();
			} catch (WebException e) when (e.Response != null) {
				response = (HttpWebResponse)e.Response;
			}
			using (response)
			using (var reader = new StreamReader(response.GetResponseStream())) {
				JObject status = JObject.Parse(reader.ReadToEnd());
				Assert.True((bool)status["IsDbPingSuccessfull"]);
				bool assemblyPassed = (bool)status["IsConfAssemblyPingSuccessfull"];
				Assert.Equal(assemblyPassed ? HttpStatusCode.OK : HttpStatusCode.ServiceUnavailable, response.StatusCode);
			}
		}
	}
}
