namespace Norlelia.Tests.WebResources
{
	using System;
	using System.IO;
	using System.Net;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Xunit;

	/// <summary>
	/// norlelia.axd of the running program (WebApp/start.sh; NORLELIA_TEST_URL, default http://127.0.0.1:8080/)
	/// without a logged-in user: the application-level handler serves a client unit schema of the "Default"
	/// workspace (source "nui-conf"), which the test saves into the program's database first.
	/// </summary>
	public class ProgramResourceHandlerTests
	{
		private const string SchemaName = "UsrWebResourcesModule";
		private const string SchemaBody = "define(\"UsrWebResourcesModule\", [], function() {\n\treturn { served: true };\n});";

		private static readonly Uri ServerUri =
			new Uri(Environment.GetEnvironmentVariable("NORLELIA_TEST_URL") ?? "http://127.0.0.1:8080/");

		/// <summary>
		/// Saves the client unit schema the test requests, as a designer saves one, unless it is saved already.
		/// </summary>
		private static void EnsureClientUnitSchema() {
			UserConnection userConnection = TestApp.UserConnection;
			var manager = (ClientUnitSchemaManager)userConnection.GetSchemaManager("ClientUnitSchemaManager");
			if (manager.FindItemByName(SchemaName) != null) {
				return;
			}
			Guid packageUId = Guid.NewGuid();
			new Insert(userConnection).Into("SysPackage").Set("Id", Column.Parameter(Guid.NewGuid()))
				.Set("UId", Column.Parameter(packageUId)).Set("Name", Column.Parameter(SchemaName + "Package"))
				.Set("SysWorkspaceId", Column.Parameter(userConnection.AppConnection.WorkspaceId)).Execute();
			var schema = new ClientUnitSchema(manager) { UId = Guid.NewGuid(), Id = Guid.NewGuid(), Name = SchemaName,
				Body = SchemaBody };
			var item = (ISchemaManagerItem<ClientUnitSchema>)manager.CreateSchema(SchemaName, null, userConnection,
				schema.UId, false);
			item.Instance = schema;
			schema.ManagerItem = item;
			item.PackageUId = packageUId;
			Assert.True(manager.SaveSchema(item, userConnection, false, false));
		}

		[Fact]
		public void ServesWorkspaceClientUnitSchemaWithoutLogin() {
			EnsureClientUnitSchema();
			var request = (HttpWebRequest)WebRequest.Create(new Uri(ServerUri, "norlelia.axd?s=nui-conf&r=" + SchemaName + ".js"));
			using (var response = (HttpWebResponse)request.GetResponse())
			using (var reader = new StreamReader(response.GetResponseStream())) {
				Assert.Equal(HttpStatusCode.OK, response.StatusCode);
				Assert.Equal("text/javascript", response.ContentType.Split(';')[0]);
				Assert.Equal(SchemaBody, reader.ReadToEnd());
			}
		}

		[Fact]
		public void UnknownClientModuleAnswersAnErrorStatus() {
			// The program reads the workspace's client modules once: the one the other test asks for is saved first.
			EnsureClientUnitSchema();
			var request = (HttpWebRequest)WebRequest.Create(new Uri(ServerUri, "norlelia.axd?s=nui-conf&r=NoSuchModule.js"));
			var error = Assert.Throws<WebException>(() => request.GetResponse().Dispose());
			Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)error.Response).StatusCode);
		}
	}
}
