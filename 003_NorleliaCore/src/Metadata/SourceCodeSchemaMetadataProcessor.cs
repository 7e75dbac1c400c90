/*
 * Handles source-code content for schema metadata. The body is read from the metadata string
 * through the content manager and stored as separate SourceCode content, and the metadata is
 * returned without it.
 */
namespace Norlelia.Core.Metadata {
	using Norlelia.Common;
	using Norlelia.Core.DesignMode;

	internal class SourceCodeSchemaMetadataProcessor : SchemaMetadataProcessor {

		#region Constructors: Public

		public SourceCodeSchemaMetadataProcessor(IMetadataContentManager contentManager, ISchemaDataSaver configSaver)
			: base(contentManager, configSaver) {
		}

		#endregion

		/// <summary>
		/// Fetches the SourceCode content config for the schema id of the current MetadataConfig
		/// through the base ForceGetContentConfig.
		/// </summary>
		private SchemaContentConfig ForceGetBodyContentItem() {
			SchemaContentType bodyContentType = SchemaContentType.SourceCode;
			return ForceGetContentConfig(MetadataConfig.SchemaId, bodyContentType);
		}

		#region Methods: Protected

		protected override string GetSchemaMetadataWithoutContent(string metadata, SchemaContentType contentType) {
			// Only SourceCode content is stripped; any other content type returns the metadata
			// unchanged.
			if (contentType == SchemaContentType.SourceCode) {
				return ContentManager.GetMetadataWithoutBody(metadata);
			} else {
				return metadata;
			}
		}

		protected override string ProcessNewMetadataContent(string metadata) {
			string bodyContent = ContentManager.GetBody(metadata);
			// When the metadata has no body, it is returned as is and nothing is saved.
			if (bodyContent.IsNotNullOrEmpty()) {
				metadata = GetSchemaMetadataWithoutContent(metadata, SchemaContentType.SourceCode);
				SaveNewSchemaContent(MetadataConfig.SchemaId, SchemaContentType.SourceCode, bodyContent);
			}
			return metadata;
		}

		protected override string ProcessExistingMetadataContent(string metadata) {
			string bodyContent = ContentManager.GetBody(metadata);
			if (bodyContent.IsNotNullOrEmpty()) {
				SchemaContentConfig bodyContentItem = ForceGetBodyContentItem();
				// Existing schemas pass the body and its forced content config to the base
				// GetProcessedMetadata instead of saving new content.
				metadata = GetProcessedMetadata(bodyContent, bodyContentItem, metadata);
			}
			return metadata;
		}

		#endregion
	}
}
