/*
 * Splits script and style text out of client unit schema metadata so that each can be kept as its
 * own content record, of type Js or Less. The overrides use the shared ContentManager to find and
 * cut that text, and MetadataConfig.SchemaId to key the records. The body is handled before the
 * less text, and each step works on the metadata left by the step before.
 */
namespace Norlelia.Core.Metadata
{
	using Norlelia.Common;
	using Norlelia.Core.DesignMode;

	internal class ClientUnitSchemaMetadataProcessor : SchemaMetadataProcessor
	{
		#region Constructors: Public

		public ClientUnitSchemaMetadataProcessor(IMetadataContentManager contentManager,
				ISchemaDataSaver configSaver) : base(contentManager, configSaver) {
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Looks up the content record of type Js for the current schema; the body text is stored
		/// under that type.
		/// </summary>
		private SchemaContentConfig ForceGetBodyContentItem() {
			SchemaContentType bodyType = SchemaContentType.Js;
			return ForceGetContentConfig(MetadataConfig.SchemaId, bodyType);
		}

		private SchemaContentConfig ForceGetLessContentItem() {
			SchemaContentType lessType = SchemaContentType.Less;
			return ForceGetContentConfig(MetadataConfig.SchemaId, lessType);
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Any content type other than Js or Less returns the metadata unchanged.
		/// </summary>
		protected override string GetSchemaMetadataWithoutContent(string metadata, SchemaContentType contentType) {
			switch (contentType) {
				case SchemaContentType.Js:
					return ContentManager.GetMetadataWithoutBody(metadata);
				case SchemaContentType.Less:
					return ContentManager.GetMetadataWithoutLess(metadata);
				default:
					return metadata;
			}
		}

		protected override string ProcessNewMetadataContent(string metadata) {
			string body = ContentManager.GetBody(metadata);
			if (body.IsNotNullOrEmpty()) {
				metadata = GetSchemaMetadataWithoutContent(metadata, SchemaContentType.Js);
				SaveNewSchemaContent(MetadataConfig.SchemaId, SchemaContentType.Js, body);
			}
			// Read from metadata that may already have lost its body, so the less text is looked
			// up after the body is cut out; a part that is missing or "null" is skipped.
			string less = ContentManager.GetLess(metadata);
			if (less.IsNotNullOrEmpty()) {
				metadata = GetSchemaMetadataWithoutContent(metadata, SchemaContentType.Less);
				SaveNewSchemaContent(MetadataConfig.SchemaId, SchemaContentType.Less, less);
			}
			return metadata;
		}

		protected override string ProcessExistingMetadataContent(string metadata) {
			string body = ContentManager.GetBody(metadata);
			if (body.IsNotNullOrEmpty()) {
				SchemaContentConfig get = ForceGetBodyContentItem();
				metadata = GetProcessedMetadata(body, get, metadata);
			}
			string less = ContentManager.GetLess(metadata);
			if (less.IsNotNullOrEmpty()) {
				SchemaContentConfig get = ForceGetLessContentItem();
				metadata = GetProcessedMetadata(less, get, metadata);
			}
			return metadata;
		}

		#endregion
	}
}
