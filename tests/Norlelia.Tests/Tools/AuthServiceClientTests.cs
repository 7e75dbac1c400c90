/*
 * Runs AuthServiceClient, ClientConnection and WcfCookieCollection against an HttpListener on a
 * free loopback port. ServeOnce answers one request on a background task and returns the request's
 * path and body, so a test can script the server's reply and also check what the client sent. Each
 * listener lives in a using block and is disposed when its test ends.
 */
namespace Norlelia.Tests.Tools
{
	using System;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Threading.Tasks;
	using Norlelia.Core.ServiceModelClient;
	using Norlelia.Core.ServiceModelContract;
	using Xunit;

	/// <summary>
	/// AuthServiceClient against a local HTTP listener that answers as the program's AuthService does.
	/// </summary>
	public class AuthServiceClientTests
	{
		/// <summary>
		/// Binding to port 0 lets the system pick a free port. The listener is stopped at once so
		/// the HttpListener can take that port.
		/// </summary>
		private static int GetFreePort() {
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// Serves one request with the given answer and hands back the request body.
		/// </summary>
		private static Task<string> ServeOnce(HttpListener listener, Action<HttpListenerResponse> answer) {
			return Task.Run(() => {
				HttpListenerContext context = listener.GetContext();
				string body;
				using (var reader = new StreamReader(context.Request.InputStream)) {
					// The path goes in front of the body, separated by one space, and the tests
					// match it with StartsWith.
					body = context.Request.Url.AbsolutePath + " " + reader.ReadToEnd();
				}
				// The reply is scripted only after the request has been read. Closing the response
				// sends it, with status 200 unless the answer changed it.
				answer(context.Response);
				context.Response.Close();
				return body;
			});
		}

		private static HttpListener StartListener(out Uri serverUri) {
			int port = GetFreePort();
			serverUri = new Uri(string.Format("http://127.0.0.1:{0}/", port));
			var listener = new HttpListener();
			listener.Prefixes.Add(serverUri.OriginalString);
			listener.Start();
			return listener;
		}

		[Fact]
		public void LoginKeepsTheCookiesAndWorkspaceOfTheAnswer() {
			Uri serverUri;
			using (HttpListener listener = StartListener(out serverUri)) {
				Task<string> request = ServeOnce(listener, response => {
					// Two Set-Cookie headers, a Location that the client keeps as its workspace
					// path, and a culture header make up the successful login answer.
					response.Headers.Add("Set-Cookie", ".ASPXAUTH=auth1; path=/");
					response.Headers.Add("Set-Cookie", "BPMCSRF=csrf1; path=/");
					response.Headers.Add(HttpResponseHeader.Location, "/0");
					response.Headers.Add("X-Norlelia-UserCulture", "en-US");
				});
				var client = new AuthServiceClient { ServerUri = serverUri };
				bool result = client.Login(new AuthToken { UserName = "Supervisor", UserPassword = "pw", WorkspaceName = "Default" });
				Assert.True(result);
				Assert.Equal("/0", client.WorkspacePath);
				Assert.Equal("auth1", client.Cookie[".ASPXAUTH"].Value);
				Assert.Equal("csrf1", client.Cookie["BPMCSRF"].Value);
				Assert.StartsWith("/ServiceModel/AuthService.svc/Login ", request.Result);
				Assert.Contains("Supervisor", request.Result);
			}
		}

		[Fact]
		public void RefusedLoginComesBackAsTheServersAnswer() {
			Uri serverUri;
			using (HttpListener listener = StartListener(out serverUri)) {
				ServeOnce(listener, response => response.StatusCode = 401);
				var client = new AuthServiceClient { ServerUri = serverUri };
				var exception = Assert.Throws<WebException>(() =>
					client.Login(new AuthToken { UserName = "Supervisor", UserPassword = "wrong", WorkspaceName = "Default" }));
				// A 401 reaches the caller as a WebException that carries the response, and the
				// client keeps no workspace path.
				Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)exception.Response).StatusCode);
				Assert.Null(client.WorkspacePath);
			}
		}

		[Fact]
		public void ConnectionLoginThatGetsNoSessionIsFalse() {
			Uri serverUri;
			using (HttpListener listener = StartListener(out serverUri)) {
				// This answer has a culture header but no session cookies and no Location, and
				// ClientConnection.Login returns false instead of throwing.
				ServeOnce(listener, response => response.Headers.Add("X-Norlelia-UserCulture", "en-US"));
				var connection = new ClientConnection();
				Assert.False(connection.Login(serverUri, "Supervisor", "pw", "Default"));
			}
		}

		[Fact]
		public void GetWorkspacesReadsTheJsonArray() {
			Uri serverUri;
			using (HttpListener listener = StartListener(out serverUri)) {
				Task<string> request = ServeOnce(listener, response => {
					byte[] body = System.Text.Encoding.UTF8.GetBytes("[\"Default\",\"Dev\"]");
					response.OutputStream.Write(body, 0, body.Length);
				});
				Assert.Equal(new[] { "Default", "Dev" }, AuthServiceClient.GetWorkspaces(serverUri));
				Assert.StartsWith("/ServiceModel/AuthService.svc/GetWorkspaces", request.Result);
			}
		}

		[Fact]
		public void ChangingTheServerDropsTheSession() {
			var client = new AuthServiceClient { ServerUri = new Uri("http://localhost:1/") };
			client.Cookie = new WcfCookieCollection();
			client.WorkspacePath = "/0";
			// Setting the same address keeps the session. Only a different address clears both the
			// workspace path and the cookies.
			client.ServerUri = new Uri("http://localhost:1/");
			Assert.Equal("/0", client.WorkspacePath);
			client.ServerUri = new Uri("http://localhost:2/");
			Assert.Null(client.WorkspacePath);
			Assert.Null(client.Cookie);
		}

		[Fact]
		public void SetCookieHeaderKeepsFirstPairAndPath() {
			var cookies = new WcfCookieCollection();
			// Only the first name=value pair becomes the cookie, and the rest of the header is
			// kept as its Path. A value that holds its own "=" leaves the header unread, so no
			// cookie is added.
			cookies.Add("BPMCSRF=abc; path=/; HttpOnly");
			cookies.Add("broken=a=b; path=/");
			Assert.Equal("abc", cookies["BPMCSRF"].Value);
			Assert.Equal("path=/; HttpOnly", cookies["BPMCSRF"].Path);
			Assert.False(cookies.ContainsCookie("broken"));
			cookies.Add("BPMCSRF", "def", "/");
			// ToString writes name=value, then "; ", then the path.
			Assert.Equal("BPMCSRF=def; /", cookies.ToString());
		}
	}
}
