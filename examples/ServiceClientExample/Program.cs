using System;
using System.IO;
using System.Net;
using Norlelia.Core.ServiceModelClient;
using Norlelia.Core.ServiceModelContract;

namespace ServiceClientExample
{
	/// <summary>
	/// Lists the workspaces of the program at the address given as the first argument (default
	/// http://127.0.0.1:8080/) and signs in with the user and password given next (default Supervisor), printing
	/// the program's answer.
	/// </summary>
	internal static class Program
	{
		private static int Main(string[] args)
		{
			var serverUri = new Uri(args.Length > 0 ? args[0] : "http://127.0.0.1:8080/");
			Console.WriteLine("Workspaces: {0}", string.Join(", ", AuthServiceClient.GetWorkspaces(serverUri)));
			var client = new AuthServiceClient { ServerUri = serverUri };
			try {
				client.Login(new AuthToken {
					UserName = args.Length > 1 ? args[1] : "Supervisor",
					UserPassword = args.Length > 2 ? args[2] : "Supervisor",
					WorkspaceName = "Default"
				});
				Console.WriteLine("Signed in, workspace path: {0}", client.WorkspacePath);
				return 0;
			} catch (WebException e) when (e.Response != null) {
				using (var reader = new StreamReader(e.Response.GetResponseStream())) {
					Console.WriteLine("Refused ({0}): {1}", (int)((HttpWebResponse)e.Response).StatusCode, reader.ReadToEnd());
				}
				return 1;
			}
		}
	}
}
