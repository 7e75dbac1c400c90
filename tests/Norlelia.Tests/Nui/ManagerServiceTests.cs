/*
 * Calls the manager service in-process for two jobs: user properties of schema manager items, and
 * saving an entity schema from designer JSON and then installing its table. The property test
 * saves a user task schema through NuiApp, sets one property twice, and reads it back both singly
 * and as a collection. The entity test inserts its own package, deserializes the request body,
 * saves the schema and installs it. It then lists the new table's columns and drops the table, the
 * schema row and the package at the end. A last test asks for a property of an unknown schema.
 */
namespace Norlelia.Tests.Nui
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Process;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Nui.ServiceModel.WebService;
	using Xunit;

	/// <summary>
	/// ManagerService in-process with the system user connection: user properties of schema manager items, kept in
	/// "SysSchemaUserProperty" (WebApp/db/60-nui.sql).
	/// </summary>
	public class ManagerServiceTests
	{
		/// <summary>
		/// This manager name is sent in every property request; it is the manager that
		/// NuiApp.SaveUserTaskSchema saves into.
		/// </summary>
		private const string ManagerName = "ProcessUserTaskSchemaManager";

		private class Service : ManagerService
		{
			public override UserConnection UserConnection => NuiApp.UserConnection;
		}

		/// <summary>
		/// Property requests take the item's Id, not its UId, so the Id is looked up through the
		/// manager item.
		/// </summary>
		private static Guid GetSchemaId(ProcessUserTaskSchema schema) {
			return NuiApp.UserConnection.ProcessUserTaskSchemaManager.GetItemByUId(schema.UId).Id;
		}

		[Fact]
		public void UserPropertiesAreSetReadAndReplaced() {
			ProcessUserTaskSchema schema = NuiApp.SaveUserTaskSchema("UsrNuiProps" + Guid.NewGuid().ToString("N").Substring(0, 8));
			try {
				Guid schemaId = GetSchemaId(schema);
				var service = new Service();
				Assert.True(service.Post(new SetUserPropertyRequest {
					ManagerName = ManagerName, SchemaId = schemaId, PropertyName = "Color", PropertyValue = "red"
				}).Success);
				// Setting the same property name a second time replaces the value. The
				// Assert.Single below confirms that no second entry was added.
				service.Post(new SetUserPropertyRequest {
					ManagerName = ManagerName, SchemaId = schemaId, PropertyName = "Color", PropertyValue = "blue"
				});

				GetUserPropertyResponse property = service.Post(new GetUserPropertyRequest {
					ManagerName = ManagerName, SchemaId = schemaId, PropertyName = "Color"
				});
				Assert.True(property.Success);
				Assert.Equal("blue", property.Value);
				GetUserPropertiesResponse properties = service.Post(new GetUserPropertiesRequest {
					ManagerName = ManagerName, SchemaId = schemaId
				});
				Assert.Equal("blue", Assert.Single(properties.PropertyCollection).Value);
			} finally {
				// Removes the schema row and the package and clears the cache, even after a
				// failure.
				NuiApp.RemoveUserTaskSchema(schema);
			}
		}

		[Fact]
		public void EntitySchemaIsSavedAndItsTableInstalled() {
			NuiApp.SetCurrentRequest();
			UserConnection userConnection = NuiApp.UserConnection;
			string name = "UsrNuiEntity" + Guid.NewGuid().ToString("N").Substring(0, 8);
			// The package is inserted with the same columns that NuiApp.CreatePackage sets.
			Guid packageUId = Guid.NewGuid();
			new Insert(userConnection).Into("SysPackage").Set("Id", Column.Parameter(Guid.NewGuid()))
				.Set("UId", Column.Parameter(packageUId)).Set("Name", Column.Parameter(name + "Package"))
				.Set("SysWorkspaceId", Column.Parameter(userConnection.AppConnection.WorkspaceId)).Execute();
			// Creates three fresh UIds, for the Id column, the Name column and the schema. The
			// column UIds serve both as keys of Items and inside each column object, and also mark
			// the primary and display columns.
			Guid idUId = Guid.NewGuid(), nameUId = Guid.NewGuid(), schemaUId = Guid.NewGuid();
			// The designer's request body, as the client sends it.
			string json = "{\"uId\":\"" + schemaUId + "\",\"name\":\"" + name + "\",\"packageUId\":\"" + packageUId +
				"\",\"caption\":{\"en-US\":\"" + name + "\"},\"description\":{},\"primaryColumnUId\":\"" + idUId +
				"\",\"primaryDisplayColumnUId\":\"" + nameUId + "\",\"columns\":{\"Items\":{" +
				"\"" + idUId + "\":{\"uId\":\"" + idUId + "\",\"name\":\"Id\",\"status\":2,\"dataValueType\":0,\"caption\":{\"en-US\":\"Id\"},\"description\":{}}," +
				"\"" + nameUId + "\":{\"uId\":\"" + nameUId + "\",\"name\":\"Name\",\"status\":2,\"dataValueType\":1,\"caption\":{\"en-US\":\"Name\"},\"description\":{}}}}}";
			// AllowNonPublicDefaultConstructor lets Json.NET create the contract through a
			// non-public parameterless constructor.
			var contract = Newtonsoft.Json.JsonConvert.DeserializeObject<EntitySchema>(json,
				new Newtonsoft.Json.JsonSerializerSettings {
					ConstructorHandling = Newtonsoft.Json.ConstructorHandling.AllowNonPublicDefaultConstructor
				});
			var service = new Service();
			try {
				SchemaDesignerResponse saved = service.Post(contract);
				Assert.True(saved.Success, saved.ErrorInfo?.Message + saved.ErrorInfo?.StackTrace);
				// Saving the schema and installing its database structure are separate requests;
				// the second one lists the schema UId in SaveSchemaDBStructure.
				SchemaDesignerResponse installed = service.Post(new SchemaDesignerRequest {
					SaveSchemaDBStructure = new List<Guid> { schemaUId }
				});
				Assert.True(installed.Success, installed.ErrorInfo?.Message + installed.ErrorInfo?.StackTrace);
				var names = new List<string>();
				// Reads column names from information_schema for the table whose name equals the
				// schema name.
				using (DBExecutor executor = userConnection.EnsureDBConnection())
				using (IDataReader reader = new CustomQuery(userConnection,
						"SELECT column_name FROM information_schema.columns WHERE table_name = @name")
						.WithParameter("name", name).ExecuteReader(executor)) {
					while (reader.Read()) {
						names.Add(reader.GetString(0));
					}
				}
				// The names are sorted before comparing, because the query has no ORDER BY.
				Assert.Equal(new[] { "Id", "Name" }, names.OrderBy(column => column));
			} finally {
				// Drops the table only if it exists, so cleanup also works when the install
				// failed; the schema and package rows go next.
				new CustomQuery(userConnection, "DROP TABLE IF EXISTS \"" + name + "\"").Execute();
				new Delete(userConnection).From("SysSchema").Where("UId").IsEqual(Column.Parameter(schemaUId)).Execute();
				new Delete(userConnection).From("SysPackage").Where("UId").IsEqual(Column.Parameter(packageUId)).Execute();
			}
		}

		[Fact]
		public void PropertyOfUnknownSchemaAnswersErrorInfo() {
			GetUserPropertyResponse response = new Service().Post(new GetUserPropertyRequest {
				ManagerName = ManagerName, SchemaId = Guid.NewGuid(), PropertyName = "Color"
			});

			Assert.False(response.Success);
			// The error message must contain "managerItem".
			Assert.Contains("managerItem", response.ErrorInfo.Message);
		}
	}
}
