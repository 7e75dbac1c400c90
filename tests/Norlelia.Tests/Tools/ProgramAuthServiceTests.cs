/*
 * Calls a running program over HTTP at NORLELIA_TEST_URL, or at the loopback default when that
 * variable is unset. Listing workspaces needs no login and must include Default. Logging in as
 * Supervisor must fail with 401 and a body naming the inactive-licence error, and the client must
 * be left without a workspace path.
 */
namespace Norlelia.Tests.Tools
{
	using System;
	using System.IO;
	using System.Net;
	using Norlelia.Core.ServiceModelClient;
	using Norlelia.Core.ServiceModelContract;
	using Xunit;

	/// <summary>
	/// AuthServiceClient against the running program (WebApp/start.sh; NORLELIA_TEST_URL, default
	/// http://127.0.0.1:8080/), whose database holds no licence.
	/// </summary>
	public class ProgramAuthServiceTests
	{
		private static readonly Uri ServerUri =
			new Uri(Environment.GetEnvironmentVariable("NORLELIA_TEST_URL") ?? "http://127.0.0.1:8080/");

		[Fact]
		public void ProgramListsWorkspacesAndRefusesLoginWithoutLicence() {
			Assert.Contains("Default", AuthServiceClient.GetWorkspaces(ServerUri));
			var client = new AuthServiceClient { ServerUri = ServerUri };
			var error = Assert.Throws<WebException>(() => client.Login(new AuthToken {
				UserName = "Supervisor", UserPassword = "Supervisor", WorkspaceName = "Default"
			}));
			var response = (HttpWebResponse)error.Response;
			Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
			// The error key is read from the body of the 401 response, which the WebException
			// still carries.
			using (var reader = new StreamReader(response.GetResponseStream())) {
				Assert.Contains("UserConnection.Exception.Failed.InactiveLicense", reader.ReadToEnd());
			}
			Assert.Null(client.WorkspacePath);
		}
	}
}
