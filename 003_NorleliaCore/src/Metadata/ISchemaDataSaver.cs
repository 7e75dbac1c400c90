/*
 * Writes schema data: it updates a metadata config and creates a content config.
 */
using Norlelia.Core.DB;
namespace Norlelia.Core.Metadata
{
	internal interface ISchemaDataSaver
	{
		void UpdateMetadata(SchemaMetadataConfig metadataConfig);
		void CreateContent(SchemaContentConfig contentConfig);
	}
}
