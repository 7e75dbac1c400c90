/*
 * Adds to the schema manager per-schema checks for enablement and active version, a setter for the
 * delivered flag, and a list of all version items for a schema UId.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;

	public interface IBaseProcessSchemaManager : ISchemaManager
	{
		bool GetIsProcessEnabled(Guid schemaId);

		bool GetIsActiveVersion(Guid schemaId);

		void SetIsDeliveredPropertyValue(Guid schemaUId, bool value);

		IEnumerable<ISchemaManagerItem> GetAllVersionItems(Guid schemaUId);
	}
}
