/*
 * Drives the campaign schema service in-process. One test saves a campaign schema through its
 * manager into a fresh package, reads it through the service, posts the read contract back, and
 * then removes the schema and the package. The other test builds a schema in memory only and
 * checks how warning and error validation results decide whether it counts as valid.
 */
namespace Norlelia.Tests.Nui
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Campaign;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Nui.ServiceModel.WebService;
	using Xunit;

	/// <summary>
	/// CampaignSchemaManagerService in-process with the system user connection: the campaign designer reads a
	/// campaign schema and saves it back.
	/// </summary>
	public class CampaignSchemaManagerServiceTests
	{
		/// <summary>
		/// Overrides UserConnection so that every call of the service runs on the tests' shared
		/// system user connection.
		/// </summary>
		private class Service : CampaignSchemaManagerService
		{
			public override UserConnection UserConnection => NuiApp.UserConnection;
		}

		[Fact]
		public void CampaignDesignerReadsAndSavesCampaignSchema() {
			NuiApp.SetCurrentRequest();
			UserConnection userConnection = NuiApp.UserConnection;
			var manager = (CampaignSchemaManager)userConnection.GetSchemaManager("CampaignSchemaManager");
			// The name ends in the first 8 hex digits of a new GUID, e.g. UsrNuiCampaign3f2a9c1b,
			// so each run gets its own schema and package names.
			string name = "UsrNuiCampaign" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Guid packageUId = NuiApp.CreatePackage(name + "Package");
			var schema = new CampaignSchema(manager) { UId = Guid.NewGuid(), Id = Guid.NewGuid(), Name = name };
			schema.FlowElements.Add(new CampaignSchemaElement { UId = Guid.NewGuid(), Name = "Audience1", IsValid = true });
			// The manager item and the schema are linked both ways, and the item carries the
			// package UId before SaveSchema is called.
			var item = (ISchemaManagerItem<CampaignSchema>)manager.CreateSchema(name, null, userConnection, schema.UId, false);
			item.Instance = schema;
			schema.ManagerItem = item;
			item.PackageUId = packageUId;
			try {
				Assert.True(manager.SaveSchema(item, userConnection, false, false));
				// The manager's items are cleared after the save, so the service read below does
				// not work from the items held since CreateSchema.
				manager.ClearItems(null, EventArgs.Empty);
				var service = new Service();

				SchemaResponse<ContractCampaignSchema> read = service.Post(new CampaignSchemaRequest { UId = schema.UId });
				Assert.True(read.Success);
				Assert.Contains("Audience1", read.Schema.MetaData);
				// The contract is posted back without its resources.
				read.Schema.Resources = null;
				CampaignSchemaResponse saved = service.Post(read.Schema);
				// The failure text joins the error message and the stack trace, so a failed save
				// shows its cause.
				Assert.True(saved.Success, saved.ErrorInfo?.Message + saved.ErrorInfo?.StackTrace);
			} finally {
				// Cleanup runs even after a failed assertion: it deletes the SysSchema row and the
				// package, then clears the manager's items again.
				NuiApp.RemoveSchema(schema.UId, packageUId);
				manager.ClearItems(null, EventArgs.Empty);
			}
		}

		[Fact]
		public void CampaignWithWarningsOnlyStartsWhenWarningsAreAllowed() {
			var schema = new CampaignSchema((CampaignSchemaManager)NuiApp.UserConnection.GetSchemaManager("CampaignSchemaManager")) {
				UId = Guid.NewGuid(), Name = "UsrCampaign", IsValid = true
			};
			schema.ValidationResults.Add(new ElementValidationInfo { Message = "No audience yet", IsWarning = true });

			// With a single warning, the schema is valid when warnings are allowed and invalid
			// when they are not.
			Assert.True(schema.IsSchemaValid(true));
			Assert.False(schema.IsSchemaValid(false));
			Assert.Equal("No audience yet", schema.WarningValidationMessage);
			Assert.Equal(string.Empty, schema.ErrorValidationMessage);
			// Adding validation info for an element name records an error, so the schema is
			// invalid even with warnings allowed, and that name becomes the error message.
			schema.AddValidationInfo("Mailing1");
			Assert.False(schema.IsSchemaValid(true));
			Assert.Equal("Mailing1", schema.ErrorValidationMessage);
		}
	}
}
