/*
 * Builds index descriptions for entity schemas: each index column copies its identity and name
 * from a schema column, and an index gathers these columns, taking a repeatable UId from its name
 * when a name is given.
 */
using System;
using System.Security.Cryptography;
using System.Text;

using Norlelia.Common;
using Norlelia.Core.DB;

namespace Norlelia.Core.Entities
{
	internal static class EntitySchemaIndexUtilities
	{
		private static Guid GenerateGuidForString(string source)
		{
			using(MD5 md5 = MD5.Create())
			{
				// MD5 gives exactly 16 bytes, the length the Guid constructor needs, so the same
				// name always maps to the same UId.
				byte[] hashBytes = md5.ComputeHash(Encoding.Default.GetBytes(source));
				return new Guid(hashBytes);
			}
		}

		internal static EntitySchemaIndexColumn CreateEntitySchemaIndexColumn(EntitySchemaColumn column,
			OrderDirectionStrict orderDirection = OrderDirectionStrict.None) {
			ValidateUtilities.CheckArgumentNull(column, "column");
			return new EntitySchemaIndexColumn {
				UId = column.UId,
				Name = column.Name,
				Column = column,
				OrderDirection = orderDirection
			};
		}

		internal static EntitySchemaIndex CreateEntitySchemaIndex(EntitySchemaIndexColumnCollection columns,
			bool isUnique = false, bool isClustered = false, string name = null) {
			ValidateUtilities.CheckArgumentNullOrEmpty(columns, "columns");
			var schemaIndex = new EntitySchemaIndex();
			foreach (var column in columns) {
				schemaIndex.Columns.Add(column);
			}
			schemaIndex.IsUnique = isUnique;
			schemaIndex.IsClustered = isClustered;
			// With no name, Name and UId keep whatever the new index set, and IsAutoName records
			// that.
			if (StringUtilities.IsNullOrEmpty(name)) {
				schemaIndex.IsAutoName = true;
			} else {
				schemaIndex.Name = name;
				schemaIndex.IsAutoName = false;
				schemaIndex.UId = GenerateGuidForString(name);
			}
			return schemaIndex;
		}
	}
}
