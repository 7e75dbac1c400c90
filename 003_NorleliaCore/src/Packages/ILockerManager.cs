/*
 * Locks source-control elements. ILockerManager repeats one pattern for each element kind:
 * packages, schemas, SQL scripts, schema data and assemblies each have a try-lock that returns a
 * bool with an out message, an existence check, and an unlock. The four kinds other than packages
 * also have a batch try-lock over PackageElementInfo items. TryLockPackageElements locks a batch
 * of elements, UnlockElements unlocks a batch of one given element type, and the foreign-lock
 * checks answer for a package or for one element. A LockError event carries
 * SourceControlLockErrorEventArgs. ICommitLockerManager handles a named file in a directory: it
 * creates the file, checks that it exists, and builds its path or URI.
 */
using System;
using System.Collections.Generic;
using Norlelia.Common;
using Norlelia.Core.Factories;
namespace Norlelia.Core.Packages
{
	public interface ILockerManager
	{
		event EventHandler<SourceControlLockErrorEventArgs> LockError;
		bool TryLockPackage(string packageName, out string message);
		bool ExistsPackage(string packageName);
		void UnlockPackage(string packageName);
		bool TryLockSchema(string packageName, string schemaName, out string message);
		bool TryLockSchemas(IEnumerable<PackageElementInfo> packageSchemaNames, out string message);
		bool ExistsSchema(string packageName, string schemaName);
		void UnlockSchema(string packageName, string schemaName);
		bool TryLockSqlScript(string packageName, string sqlScriptName, out string message);
		bool TryLockSqlScripts(IEnumerable<PackageElementInfo> packageSqlScriptNames, out string message);
		bool SqlScriptExists(string packageName, string sqlScriptName);
		void UnlockSqlScript(string packageName, string sqlScriptName);
		bool TryLockSchemaData(string packageName, string schemaDataName, out string message);
		bool TryLockSchemaDatas(IEnumerable<PackageElementInfo> packageSchemaDataNames, out string message);
		bool SchemaDataExists(string packageName, string schemaDataName);
		void UnlockSchemaData(string packageName, string schemaDataName);
		bool TryLockAssembly(string packageName, string assemblyName, out string message);
		bool TryLockAssemblies(IEnumerable<PackageElementInfo> packageAssemblyNames, out string message);
		bool AssemblyExists(string packageName, string assemblyName);
		void UnlockAssembly(string packageName, string assemblyName);
		void UnlockElements(IEnumerable<PackageElementInfo> packageElementsInfo, PackageStorageObjectType elementsType);
		bool GetIsPackageElementHasForeignLock(string packageName, string elementName, PackageStorageObjectType elementType);
		bool GetIsPackageHasForeignLock(string packageName);
		bool TryLockPackageElements(IEnumerable<PackageElementInfo> packageElementsInfo, out string message);
	}
	internal interface ICommitLockerManager
	{
		string FileName { get; }
		void Create(string directoryPath);
		bool Exists(string directoryPath);
		string GetFilePath(string directoryPath);
		Uri GetFilePathUri(Uri uriPath);
	}
}
