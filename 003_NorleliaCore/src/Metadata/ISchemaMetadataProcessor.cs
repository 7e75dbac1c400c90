/*
 * Processes schema metadata against its content configs: it extracts the content or verifies it,
 * and each call returns a bool. It exposes a DifferentSchemaContent event that carries
 * DifferentSchemaContentEventArgs.
 */
using System;
using System.Collections.Generic;
namespace Norlelia.Core.Metadata
{
	internal interface ISchemaMetadataProcessor
	{
		event EventHandler<DifferentSchemaContentEventArgs> DifferentSchemaContent;
		bool ExtractMetadataContent(SchemaMetadataConfig metadataConfig, IEnumerable<SchemaContentConfig> contentConfigs);
		bool VerifyMetadataContent(SchemaMetadataConfig metadataConfig, IEnumerable<SchemaContentConfig> contentConfigs);
	}
}
