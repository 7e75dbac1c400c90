/*
 * Exercises the case schema service end to end on a case built over Contact. SaveCaseSchema builds
 * a three-stage schema through DcmSchemaManager, saves it into a given package and clears the
 * manager's items. The main test then reads the schema through the service, posts it back,
 * disables it and removes it. After each change it clears the cache and rereads the schema from
 * metadata. A second test asks for a random UId and expects error info instead of a schema.
 */
namespace Norlelia.Tests.Nui
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Core;
	using Norlelia.Core.DcmProcess;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Nui.ServiceModel.WebService;
	using Xunit;

	/// <summary>
	/// DcmSchemaManagerService in-process with the system user connection: the case designer reads a case schema of
	/// Contact, saves it back (the save validates it by generating its flow), disables and removes it.
	/// </summary>
	public class DcmSchemaManagerServiceTests
	{
		private class Service : DcmSchemaManagerService
		{
			/// <summary>
			/// Runs the service on the tests' shared system user connection.
			/// </summary>
			public override UserConnection UserConnection => NuiApp.UserConnection;
		}

		/// <summary>
		/// Saves a case schema of the entity schema (its stage column: Account) with three stages, as the designer does.
		/// </summary>
		internal static DcmSchema SaveCaseSchema(string name, Guid packageUId,
				Norlelia.Core.Entities.EntitySchema entitySchema, bool enabled = true) {
			DcmSchemaManager manager = NuiApp.UserConnection.DcmSchemaManager;
			// The stage column is the entity schema's column named Account, so the given entity
			// schema needs a column of that name.
			var schema = new DcmSchema(manager) {
				UId = Guid.NewGuid(), Id = Guid.NewGuid(), Name = name, EntitySchemaUId = entitySchema.UId,
				StageColumnUId = entitySchema.Columns.GetByName("Account").UId, Enabled = enabled
			};
			// This stage order is the order checked again after the round trip.
			foreach (string stageName in new[] { "New", "InWork", "Done" }) {
				schema.Stages.Add(new DcmSchemaStage { UId = Guid.NewGuid(), Name = stageName });
			}
			var item = (ISchemaManagerItem<DcmSchema>)manager.CreateSchema(name, null, NuiApp.UserConnection,
				schema.UId, false);
			item.Instance = schema;
			schema.ManagerItem = item;
			item.PackageUId = packageUId;
			Assert.True(manager.SaveSchema(item, NuiApp.UserConnection, false, false));
			// The items are cleared after the save, so later reads do not work from the instance
			// built here.
			manager.ClearItems(null, EventArgs.Empty);
			return schema;
		}

		[Fact]
		public void CaseDesignerReadsSavesDisablesAndRemovesCaseSchema() {
			NuiApp.SetCurrentRequest();
			string name = "UsrNuiCase" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Guid packageUId = NuiApp.CreatePackage(name + "Package");
			DcmSchema schema = SaveCaseSchema(name, packageUId,
				NuiApp.UserConnection.SystemEntitySchemaManager.GetInstanceByName("Contact"));
			DcmSchemaManager manager = NuiApp.UserConnection.DcmSchemaManager;
			var service = new Service();
			try {
				SchemaResponse<ContractDcmSchema> read = service.Post(new DcmSchemaRequest { UId = schema.UId });
				Assert.True(read.Success, read.ErrorInfo?.Message);
				Assert.Contains("InWork", read.Schema.MetaData);

				// Resources are removed from the contract before it is posted back.
				read.Schema.Resources = null;
				DcmSchemaResponse saved = service.Post(read.Schema);
				Assert.True(saved.Success, saved.ErrorInfo?.Message + saved.ErrorInfo?.StackTrace);
				// The cache is cleared before each FindInstanceFromMetaData call, so each check
				// sees the stored schema and not an instance held in memory.
				manager.ClearItems(null, EventArgs.Empty);
				Assert.Equal(new[] { "New", "InWork", "Done" },
					manager.FindInstanceFromMetaData(schema.UId).Stages.Select(stage => stage.Name));

				// The request lists schema UIds as strings; here it lists just this one.
				SchemaDesignerResponse disabled = service.Post(new SetEnabledDcmSchemaRequest {
					Items = new List<string> { schema.UId.ToString() }, Enabled = false
				});
				Assert.True(disabled.Success, disabled.ErrorInfo?.Message + disabled.ErrorInfo?.StackTrace);
				manager.ClearItems(null, EventArgs.Empty);
				Assert.False(manager.FindInstanceFromMetaData(schema.UId).Enabled);

				Assert.True(service.Post(new RemoveDcmSchemaRequest { UId = schema.UId }).Success);
				Assert.Null(manager.FindItemByUId(schema.UId));
			} finally {
				// Cleanup deletes the rows even if the removal above already ran or an earlier
				// assertion failed.
				NuiApp.RemoveSchema(schema.UId, packageUId);
				manager.ClearItems(null, EventArgs.Empty);
			}
		}

		[Fact]
		public void UnknownCaseSchemaAnswersErrorInfo() {
			// Uses a new GUID, which no saved case schema has.
			SchemaResponse<ContractDcmSchema> response = new Service().Post(new DcmSchemaRequest { UId = Guid.NewGuid() });

			Assert.NotNull(response.ErrorInfo);
			Assert.Null(response.Schema);
		}
	}
}
