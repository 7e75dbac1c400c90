/*
 * Sets lock flags in the database. One method takes many element ids together with a storage
 * object type, and each of the others takes a single package, schema, assembly, SQL script or
 * schema data id. Every method takes the isLocked value, so the same call both sets and clears the
 * flag.
 */
using System;
using System.Collections.Generic;
using Norlelia.Common;
using Norlelia.Core.DB;
using Norlelia.Core.Entities;
namespace Norlelia.Core.Packages
{
	internal interface IDBLockerManager
	{
		void SetElementsIsLockedStatus(IEnumerable<Guid> elementIds, bool isLocked, PackageStorageObjectType type);
		void SetPackageIsLockedStatus(Guid packageId, bool isLocked);
		void SetSchemaIsLockedStatus(Guid schemaId, bool isLocked);
		void SetAssemblyIsLockedStatus(Guid assemblyId, bool isLocked);
		void SetSqlScriptIsLockedStatus(Guid sqlScriptId, bool isLocked);
		void SetSchemaDataIsLockedStatus(Guid schemaDataId, bool isLocked);
	}
}
