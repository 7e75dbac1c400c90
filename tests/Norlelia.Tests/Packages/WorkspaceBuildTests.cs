/*
 * Checks the workspace compile through WorkspaceBuildPackage against the database: a successful
 * build is loaded by a fresh program start with both built classes and passes the health check,
 * while a syntax error answers a failed build with the compilation error key. Each test disposes
 * its packages, which also clears the stored build.
 */
namespace Norlelia.Tests.Packages
{
	using System.Linq;
	using Norlelia.Core;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Nui.ServiceModel.ServiceBase;
	using Xunit;

	/// <summary>
	/// The designers' compile of the workspace (<see cref="WorkspaceBuildPackage"/>), and the workspace assembly that
	/// the next start of the program loads.
	/// </summary>
	[Collection(CoreSchemas.CoreSchemasApp.DatabaseCollection)]
	public class WorkspaceBuildTests
	{
		[Fact]
		public void BuildIsLoadedByTheNextStartWithBothClassesAndPassesTheHealthCheck() {
			using (var package = new WorkspaceBuildPackage(
					"namespace Norlelia.Configuration { public class UsrBuildHelper { } }")) {
				SchemaDesignerResponse response = WorkspaceBuildPackage.Build();
				// On failure, the build's error message becomes the assertion message.
				Assert.True(response.Success, response.ErrorInfo?.Message);
				// The second start reads the stored build, so the types found come from the
				// workspace assembly written by Build.
				AppConnection app = TestApp.StartAnother();
				string[] names = app.Workspace.WorkspaceAssembly.GetTypes().Select(type => type.Name).ToArray();
				Assert.Contains("UsrBuildHelper", names);
				// The process schema is compiled into a class named after the process.
				Assert.Contains(package.Process.Name, names);
				var health = new HealthCheckService((SystemUserConnection)app.SystemUserConnection);
				HealthCheckResponse status = health.GetHealthStatus();
				Assert.True(status.IsConfigurationAssemblyPingSuccessfull);
				Assert.True(health.IsSuccess(status));
			}
		}

		[Fact]
		public void SourceMissingASemicolonAnswersTheCompilationError() {
			// The field declaration "int a" lacks its semicolon.
			using (new WorkspaceBuildPackage("namespace Norlelia.Configuration { public class UsrBuildBroken { int a } }")) {
				SchemaDesignerResponse response = WorkspaceBuildPackage.Build();
				Assert.False(response.Success);
				// The answer carries a localization key, not compiler text.
				Assert.Equal("LocalizedStrings.CompilationError", response.ErrorInfo.Message);
			}
		}
	}
}
