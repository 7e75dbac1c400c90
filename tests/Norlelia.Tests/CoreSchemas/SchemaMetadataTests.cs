/*
 * Feeds the source code schema metadata processor a metadata document and one stored content item
 * for the same schema. When the code differs, VerifyMetadataContent returns false and raises
 * DifferentSchemaContent with both texts. When only line endings differ, it returns true and
 * raises no event.
 */
namespace Norlelia.Tests.CoreSchemas
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Newtonsoft.Json;
	using Norlelia.Core.DesignMode;
	using Norlelia.Core.Metadata;
	using Xunit;

	/// <summary>
	/// Metadata comparison: the content held in a schema's metadata against its stored content item, through the
	/// source code schema metadata processor.
	/// </summary>
	public class SchemaMetadataTests
	{
		private static readonly Guid SchemaId = Guid.NewGuid();

		/// <summary>
		/// Puts the schema name under A2 and the source code under HD2. JsonConvert.ToString quotes
		/// and escapes the body, so line breaks such as \r\n reach the processor unchanged.
		/// </summary>
		private static string Metadata(string body) =>
			"{\n  \"MetaData\": {\n    \"Schema\": {\n      \"A2\": \"UsrCode\",\n      \"HD2\": " +
			JsonConvert.ToString(body) + "\n    }\n  }\n}";

		private static bool Verify(string metadataBody, string storedBody, List<DifferentSchemaContentEventArgs> differences) {
			// The saver is not used while verifying (the processor only compares), so it is left unconnected.
			var saver = (ISchemaDataSaver)FormatterServices.GetUninitializedObject(typeof(DBSchemaDataManager));
			var processor = new SourceCodeSchemaMetadataProcessor(new MetadataContentManager(), saver);
			// Each reported difference is added to the caller's list so the tests can inspect it.
			processor.DifferentSchemaContent += (sender, args) => differences.Add(args);
			var metadataConfig = new SchemaMetadataConfig {
				SchemaId = SchemaId,
				SchemaName = "UsrCode",
				SchemaManagerName = "SourceCodeSchemaManager",
				Metadata = Metadata(metadataBody)
			};
			var contentConfig = new SchemaContentConfig {
				SchemaId = SchemaId,
				Content = storedBody,
				ContentType = SchemaContentType.SourceCode
			};
			// Only one content item, of SourceCode type, is offered for comparison.
			return processor.VerifyMetadataContent(metadataConfig, new[] { contentConfig });
		}

		[Fact]
		public void DifferentContentIsReported() {
			var differences = new List<DifferentSchemaContentEventArgs>();

			bool isEqual = Verify("class A {}", "class B {}", differences);

			Assert.False(isEqual);
			DifferentSchemaContentEventArgs difference = Assert.Single(differences);
			Assert.Equal("UsrCode", difference.SchemaName);
			Assert.Equal(SchemaId, difference.SchemaId);
			Assert.Equal(SchemaContentType.SourceCode, difference.ContentType);
			Assert.Equal("class A {}", difference.MetadataContent);
			Assert.Equal("class B {}", difference.StoredContent);
		}

		[Fact]
		public void ContentDifferingOnlyInLineBreaksIsEqual() {
			var differences = new List<DifferentSchemaContentEventArgs>();

			Assert.True(Verify("class A {\r\n}", "class A {\n}", differences));
			Assert.Empty(differences);
		}
	}
}
