/*
 * Builds relative ("virtual") paths of package elements from a package name, and absolute paths by
 * putting a copy or root path in front. The package folder is the package name itself. Schemas,
 * SQL scripts, data and assemblies sit in Schemas, SqlScripts, Data and Assemblies subfolders,
 * each element in a folder of its own name, and resources sit under Resources.
 * GetPackageElementPath dispatches on element type to these builders; the working copy, descriptor
 * and schema paths follow the same layout.
 */
namespace Norlelia.Core.Packages
{
	using System.IO;
	using Norlelia.Common;

	internal static class SourceControlPathUtilities
	{

		#region Methods: Private

		private static string GetPackageDirectoryVirtualPath(string packageName) {
			// Identity mapping: the package folder's relative path is just its name, so every path
			// below starts with it.
			return packageName;
		}

		private static string GetSchemasDirectoryVirtualPath(string packageDirectoryPath) {
			// Path.Combine discards earlier parts when a later one is rooted, so names passed in
			// must be relative for the layout to hold.
			return Path.Combine(packageDirectoryPath, "Schemas");
		}

		private static string GetSchemaDirectoryVirtualPath(string packageDirectoryPath, string schemaName) {
			return Path.Combine(GetSchemasDirectoryVirtualPath(packageDirectoryPath), schemaName);
		}

		private static string GetSqlScriptsDirectoryVirtualPath(string packageDirectoryPath) {
			return Path.Combine(packageDirectoryPath, "SqlScripts");
		}

		private static string GetSqlScriptDirectoryVirtualPath(string packageDirectoryPath, string sqlScriptName) {
			return Path.Combine(GetSqlScriptsDirectoryVirtualPath(packageDirectoryPath), sqlScriptName);
		}

		private static string GetSchemaDatasDirectoryVirtualPath(string packageDirectoryPath) {
			return Path.Combine(packageDirectoryPath, "Data");
		}

		private static string GetSchemaDataDirectoryVirtualPath(string packageDirectoryPath, string schemaDataName) {
			return Path.Combine(GetSchemaDatasDirectoryVirtualPath(packageDirectoryPath), schemaDataName);
		}

		private static string GetAssembliesDirectoryVirtualPath(string packageDirectoryPath) {
			return Path.Combine(packageDirectoryPath, "Assemblies");
		}

		private static string GetAssemblyDirectoryVirtualPath(string packageDirectoryPath, string assemblyName) {
			return Path.Combine(GetAssembliesDirectoryVirtualPath(packageDirectoryPath), assemblyName);
		}

		private static string GetSchemaResourceVirtualPath(string packageName, string resourceName) {
			// Example: package Base and resource X give Base\Resources\X.
			return Path.Combine(GetPackageDirectoryVirtualPath(packageName), "Resources", resourceName);
		}

		/// <summary>
		/// Returns path to the package resources folder.
		/// </summary>
		private static string GetCoreResourceVirtualPath(string packageName) {
			// Unlike the schema resource path, no resource name is appended, so this resolves to
			// the folder only.
			return Path.Combine(GetPackageDirectoryVirtualPath(packageName), "Resources");
		}

		#endregion

		#region Methods: Public

		public static string GetSchemaVirtualPath(string packageName, string schemaName) {
			return GetSchemaDirectoryVirtualPath(GetPackageDirectoryVirtualPath(packageName), schemaName);
		}

		public static string GetSqlScriptVirtualPath(string packageName, string sqlScriptName) {
			return GetSqlScriptDirectoryVirtualPath(GetPackageDirectoryVirtualPath(packageName), sqlScriptName);
		}

		public static string GetSchemaDataVirtualPath(string packageName, string schemaDataName) {
			return GetSchemaDataDirectoryVirtualPath(GetPackageDirectoryVirtualPath(packageName), schemaDataName);
		}

		public static string GetAssemblyVirtualPath(string packageName, string assemblyName) {
			// The assembly folder uses the name without its extension: Tools.dll in package Base
			// gives Base\Assemblies\Tools.
			string directoryName = Path.GetFileNameWithoutExtension(assemblyName);
			return GetAssemblyDirectoryVirtualPath(GetPackageDirectoryVirtualPath(packageName), directoryName);
		}

		public static string GetPackageElementPath(string packageCopyPath, string packageName, string elementName,
				PackageStorageObjectType elementType) {
			// For CoreResource the element name is ignored; any type not listed throws
			// UnsupportedTypeException carrying the type's name.
			switch (elementType) {
				case PackageStorageObjectType.Schema:
					return Path.Combine(packageCopyPath, GetSchemaVirtualPath(packageName, elementName));
				case PackageStorageObjectType.Assembly:
					return Path.Combine(packageCopyPath, GetAssemblyVirtualPath(packageName, elementName));
				case PackageStorageObjectType.SqlScript:
					return Path.Combine(packageCopyPath, GetSqlScriptVirtualPath(packageName, elementName));
				case PackageStorageObjectType.Data:
					return Path.Combine(packageCopyPath, GetSchemaDataVirtualPath(packageName, elementName));
				case PackageStorageObjectType.SchemaResource:
					return Path.Combine(packageCopyPath, GetSchemaResourceVirtualPath(packageName, elementName));
				case PackageStorageObjectType.CoreResource:
					return Path.Combine(packageCopyPath, GetCoreResourceVirtualPath(packageName));
				default:
					throw new UnsupportedTypeException(elementType.ToString());
			}
		}

		public static string GetPackageWorkingCopyPath(string packageCopyPath, string packageName) {
			return Path.Combine(packageCopyPath, GetPackageDirectoryVirtualPath(packageName));
		}

		public static string GetPackageDescriptorPath(string packageCopyPath, string packageName) {
			// The descriptor file sits directly in the package folder: copy path Pkgs and package
			// Base give Pkgs\Base\descriptor.json.
			return Path.Combine(packageCopyPath, packageName, "descriptor.json");
		}

		public static string GetSchemaPath(string rootPath, string packageName, string schemaName) {
			// This gives the same result as GetPackageElementPath with the Schema type, with
			// rootPath as the prefix.
			string relativePath = GetSchemaDirectoryVirtualPath(GetPackageDirectoryVirtualPath(packageName), schemaName);
			return Path.Combine(rootPath, relativePath);
		}

		#endregion

	}
}
