namespace Norlelia.Tests.Process
{
	using System;
	using System.IO;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.Campaign;
	using Norlelia.Core.DcmProcess;
	using Xunit;

	/// <summary>
	/// A case (DCM) schema read back from its metadata keeps its stages, and a campaign schema's validation names
	/// its invalid elements.
	/// </summary>
	[Collection(CoreSchemas.CoreSchemasApp.DatabaseCollection)]
	public class DcmCampaignSchemaTests
	{
		[Fact]
		public void DcmSchemaReadFromItsMetadataKeepsItsStages() {
			var schema = new DcmSchema(CoreSchemas.CoreSchemasApp.UserConnection.DcmSchemaManager) {
				UId = Guid.NewGuid(), Name = "UsrCaseSchema", ParentSchemaUId = Guid.NewGuid(),
				StageColumnUId = Guid.NewGuid(), Enabled = false
			};
			foreach (string name in new[] { "New", "InWork", "Done" }) {
				schema.Stages.Add(new DcmSchemaStage { UId = Guid.NewGuid(), Name = name });
			}
			var writer = new StringWriter();
			using (var dataWriter = new JsonDataWriter(new JsonDataWriterSettings(), writer)) {
				dataWriter.WriteStartObject("Schema");
				schema.WriteMetaData(dataWriter);
				dataWriter.WriteFinishObject();
			}
			var loaded = new DcmSchema(CoreSchemas.CoreSchemasApp.UserConnection.DcmSchemaManager);
			using (var dataReader = new JsonDataReader(new StringReader(writer.ToString()))) {
				dataReader.Read();
				dataReader.ReadInto();
				loaded.ReadMetaData(dataReader);
			}
			Assert.Equal(new[] { "New", "InWork", "Done" }, loaded.Stages.Select(stage => stage.Name));
			Assert.Equal(schema.StageColumnUId, loaded.StageColumnUId);
			Assert.False(loaded.Enabled);
			Assert.False(new DcmSchemaElementTransition().Validate());
			Assert.True(new DcmSchemaElementTransition { ElementUId = Guid.NewGuid() }.Validate());
		}

		[Fact]
		public void CampaignValidationNamesTheInvalidElements() {
			var schema = new CampaignSchema(
					(CampaignSchemaManager)CoreSchemas.CoreSchemasApp.UserConnection.GetSchemaManager("CampaignSchemaManager")) {
				UId = Guid.NewGuid(), Name = "UsrCampaign", IsValid = true
			};
			schema.FlowElements.Add(new CampaignSchemaElement { UId = Guid.NewGuid(), Name = "Audience1", IsValid = true });
			schema.FlowElements.Add(new CampaignSchemaElement { UId = Guid.NewGuid(), Name = "Mailing1", IsValid = false });
			schema.ValidateElements();
			Assert.False(schema.IsValid);
			Assert.Equal(new[] { "Mailing1" }, schema.ValidationResults.Select(result => result.Message));
		}
	}
}
