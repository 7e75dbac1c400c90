/*
 * Reads, for each workspace id, the schema metadata configs and the content configs, which are
 * grouped in lists under Guid keys.
 */
using System.Collections.Generic;
using Norlelia.Core.DB;
namespace Norlelia.Core.Metadata
{
	internal interface ISchemaDataProvider
	{
		IEnumerable<SchemaMetadataConfig> GetMetadataConfigs(System.Guid workspaceId);
		IDictionary<System.Guid, IList<SchemaContentConfig>> GetContentConfigs(System.Guid workspaceId);
	}
}
