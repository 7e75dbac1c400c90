/*
 * Tests case (DCM) and campaign schemas. A case schema's stages, connections, stage column and
 * disabled flag survive a JSON write and read of its metadata. RunCase saves a Contact case schema
 * in a new package, reloads it from its manager and runs a test against a contact, removing the
 * schema afterwards. An enabled case starts a running process whose component set is stored; a
 * disabled one throws and stores no flow schema. Campaign validation reports invalid elements by
 * name.
 */
namespace Norlelia.Tests.Process
{
	using System;
	using System.IO;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Process;
	using Norlelia.Core.Campaign;
	using Norlelia.Core.DcmProcess;
	using Xunit;

	/// <summary>
	/// A case (DCM) schema read back from its metadata keeps its stages and their connections, a case of Contact
	/// runs for a contact (ProcessEngine.RunDcmProcess) unless its schema is disabled, and a campaign schema's
	/// validation names its invalid elements.
	/// </summary>
	[Collection(CoreSchemas.CoreSchemasApp.DatabaseCollection)]
	public class DcmCampaignSchemaTests
	{
		[Fact]
		public void DcmSchemaReadFromItsMetadataKeepsItsStages() {
			// Enabled is false and the UIds are fresh, so a read that kept defaults would fail the
			// assertions below.
			var schema = new DcmSchema(CoreSchemas.CoreSchemasApp.UserConnection.DcmSchemaManager) {
				UId = Guid.NewGuid(), Name = "UsrCaseSchema", ParentSchemaUId = Guid.NewGuid(),
				StageColumnUId = Guid.NewGuid(), Enabled = false
			};
			var stages = new[] { "New", "InWork", "Done" }
				.Select(name => new DcmSchemaStage { UId = Guid.NewGuid(), Name = name }).ToArray();
			// Each stage after the first is connected from the one before it, giving New to InWork
			// and InWork to Done: two connections.
			for (int i = 0; i < stages.Length; i++) {
				schema.Stages.Add(stages[i]);
				if (i > 0) {
					schema.StageConnections.Connections.Add(new DcmSchemaStageConnection {
						UId = Guid.NewGuid(), Name = "Connection" + i, Source = stages[i - 1].UId, Target = stages[i].UId
					});
				}
			}
			var writer = new StringWriter();
			using (var dataWriter = new JsonDataWriter(new JsonDataWriterSettings(), writer)) {
				// The metadata is wrapped in an object named "Schema", and the reader must step
				// into it before ReadMetaData.
				dataWriter.WriteStartObject("Schema");
				schema.WriteMetaData(dataWriter);
				dataWriter.WriteFinishObject();
			}
			var loaded = new DcmSchema(CoreSchemas.CoreSchemasApp.UserConnection.DcmSchemaManager);
			using (var dataReader = new JsonDataReader(new StringReader(writer.ToString()))) {
				// Read moves to the first token and ReadInto enters the "Schema" object, matching
				// WriteStartObject above.
				dataReader.Read();
				dataReader.ReadInto();
				loaded.ReadMetaData(dataReader);
			}
			Assert.Equal(new[] { "New", "InWork", "Done" }, loaded.Stages.Select(stage => stage.Name));
			// Each connection is compared as one concatenated string of name, UId, source and
			// target, in order.
			Assert.Equal(schema.StageConnections.Connections.Select(c => c.Name + c.UId + c.Source + c.Target),
				loaded.StageConnections.Connections.Select(c => c.Name + c.UId + c.Source + c.Target));
			Assert.Equal(schema.StageColumnUId, loaded.StageColumnUId);
			Assert.False(loaded.Enabled);
			// A transition without an ElementUId fails validation; one with an ElementUId passes.
			Assert.False(new DcmSchemaElementTransition().Validate());
			Assert.True(new DcmSchemaElementTransition { ElementUId = Guid.NewGuid() }.Validate());
		}

		/// <summary>
		/// Counts the rows that the process engine's store (SysPrcPersistentStore) holds under the key.
		/// </summary>
		private static int CountStoredRows(string key) {
			// Counts only the rows whose Key equals the given string exactly.
			return new Select(TestApp.UserConnection).Column(Func.Count(Column.Asterisk())).From("SysPrcPersistentStore")
				.Where("Key").IsEqual(Column.Parameter(key)).ExecuteScalar<int>();
		}

		/// <summary>
		/// Saves a case schema of Contact (the workspace's, see DataServiceTests.WithContacts) and runs the action with
		/// it, read back by its manager, and a new contact.
		/// </summary>
		private static void RunCase(bool enabled, Action<DcmSchema, Guid> run) {
			// WithContacts supplies the tag that the package, the case schema and the contact
			// names are built from.
			Nui.DataServiceTests.WithContacts(tag => {
				UserConnection userConnection = TestApp.UserConnection;
				Guid packageUId = Nui.NuiApp.CreatePackage(tag + "CasePackage");
				DcmSchema saved = Nui.DcmSchemaManagerServiceTests.SaveCaseSchema(tag + "Case", packageUId,
					userConnection.EntitySchemaManager.GetInstanceByName("Contact"), enabled);
				// The contact named tag + "A" is the record the case runs for.
				Guid contactId = new Select(userConnection).Column("Id").From("Contact")
					.Where("Name").IsEqual(Column.Parameter(tag + "A")).ExecuteScalar<Guid>();
				try {
					// The action gets the schema reloaded by UId from the manager, not the object
					// that was saved.
					run(userConnection.DcmSchemaManager.GetInstanceByUId(saved.UId), contactId);
				} finally {
					// The schema is removed and the manager's items cleared even when the action
					// throws, so later tests don't see this case.
					Nui.NuiApp.RemoveSchema(saved.UId, packageUId);
					userConnection.DcmSchemaManager.ClearItems(null, EventArgs.Empty);
				}
			});
		}

		[Fact]
		public void CaseRunsForARecordOfItsEntity() {
			RunCase(true, (schema, contactId) => {
				Process process = TestApp.UserConnection.ProcessEngine.RunDcmProcess(contactId, schema);
				Assert.Equal(schema.UId, process.SchemaUId);
				Assert.Equal(ProcessStatus.Running, process.Status);
				// Exactly one component-set row is stored under the key
				// "processComponentSet_data:" followed by the process UId.
				Assert.Equal(1, CountStoredRows("processComponentSet_data:" + process.UId));
			});
		}

		[Fact]
		public void DisabledCaseIsRefusedAndStartsNoProcess() {
			RunCase(false, (schema, contactId) => {
				Assert.Throws<ProcessRunBySignalException>(
					() => TestApp.UserConnection.ProcessEngine.RunDcmProcess(contactId, schema));
				// No row exists under the key "flowSchema:" followed by the schema Id, so the
				// refused run stored nothing.
				Assert.Equal(0, CountStoredRows("flowSchema:" + schema.Id));
			});
		}

		[Fact]
		public void CampaignValidationNamesTheInvalidElements() {
			var schema = new CampaignSchema(
					(CampaignSchemaManager)CoreSchemas.CoreSchemasApp.UserConnection.GetSchemaManager("CampaignSchemaManager")) {
				UId = Guid.NewGuid(), Name = "UsrCampaign", IsValid = true
			};
			schema.FlowElements.Add(new CampaignSchemaElement { UId = Guid.NewGuid(), Name = "Audience1", IsValid = true });
			schema.FlowElements.Add(new CampaignSchemaElement { UId = Guid.NewGuid(), Name = "Mailing1", IsValid = false });
			// The schema starts as valid; ValidateElements must turn it invalid because Mailing1
			// is invalid.
			schema.ValidateElements();
			Assert.False(schema.IsValid);
			// Only the invalid element's name appears among the messages; the valid Audience1 adds
			// none.
			Assert.Equal(new[] { "Mailing1" }, schema.ValidationResults.Select(result => result.Message));
		}
	}
}
