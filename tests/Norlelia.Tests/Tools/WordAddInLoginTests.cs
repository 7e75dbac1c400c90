namespace Norlelia.Tests.Tools
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Runtime.CompilerServices;
	using Xunit;

	/// <summary>
	/// The Word add-in example (examples/WordAddInExample, built with the solution) signs in through the add-in's login
	/// form against the running program (WebApp/start.sh; NORLELIA_TEST_URL), whose database holds no licence,
	/// and ends with 0 (no form left to the finalizer).
	/// Runs under Xvfb (DISPLAY).
	/// </summary>
	public class WordAddInLoginTests
	{
		private static string GetExamplePath([CallerFilePath] string sourcePath = null) {
			string build = Environment.GetEnvironmentVariable("NORLELIA_BUILD");
			string bin = string.IsNullOrEmpty(build)
				? Path.Combine(Path.GetDirectoryName(sourcePath), "..", "..", "..", "examples", "WordAddInExample", "bin")
				: Path.Combine(build, "bin", "WordAddInExample");
			return Path.GetFullPath(Path.Combine(bin, "Debug", "net48", "WordAddInExample.exe"));
		}

		[Fact]
		public void RefusedLoginShowsTheAddInsMessage() {
			string home = Path.Combine(Path.GetTempPath(), "norlelia-word-" + Guid.NewGuid().ToString("N"));
			var start = new ProcessStartInfo("mono", string.Format("\"{0}\" -autoExit -login {1} Supervisor Supervisor",
					GetExamplePath(), Environment.GetEnvironmentVariable("NORLELIA_TEST_URL") ?? "http://127.0.0.1:8080/")) {
				UseShellExecute = false,
				RedirectStandardOutput = true
			};
			start.EnvironmentVariables["HOME"] = home;
			string output;
			int exitCode;
			using (Process process = Process.Start(start)) {
				output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				exitCode = process.ExitCode;
			}
			if (Directory.Exists(home)) {
				Directory.Delete(home, true);
			}
			Assert.Contains("Workspaces: Default", output);
			Assert.Contains("Shown: MessageBoxForm \"LoginFault.Caption\" LoginFault.Description", output);
			Assert.Contains("Signed in: False", output);
			Assert.Equal(0, exitCode);
		}
	}
}
