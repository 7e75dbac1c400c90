/*
 * Creates schema metadata processors, one for client unit schemas and one for source code schemas.
 */
using Norlelia.Core.Factories;
namespace Norlelia.Core.Metadata
{
	internal interface ISchemaMetadataProcessorFactory
	{
		ISchemaMetadataProcessor GetClientUnitSchemaMetadataProcessor();
		ISchemaMetadataProcessor GetSourceCodeSchemaMetadataProcessor();
	}
}
