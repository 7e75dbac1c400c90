/*
 * Event argument types that pair a package with the assembly, SQL script or schema-data descriptor
 * saved for it. Both values are set in the constructor, and private setters keep them fixed
 * afterwards.
 */
using System;

namespace Norlelia.Core.Packages
{
	public class PackageStorageAssemblySavedEventArgs : EventArgs
	{
		public PackageStorageAssemblySavedEventArgs(Package package, AssemblyDescriptor assembly) {
			Package = package;
			Assembly = assembly;
		}

		public Package Package { get; private set; }
		public AssemblyDescriptor Assembly { get; private set; }
	}

	public class PackageSqlScriptSavedEventArgs : EventArgs
	{
		public PackageSqlScriptSavedEventArgs(Package package, SqlScriptDescriptor sqlScript) {
			Package = package;
			SqlScript = sqlScript;
		}

		public Package Package { get; private set; }

		public SqlScriptDescriptor SqlScript { get; private set; }
	}

	public class PackageSchemaDataSavedEventArgs : EventArgs
	{
		public PackageSchemaDataSavedEventArgs(Package package, PackageSchemaDataDescriptor schemaData) {
			Package = package;
			SchemaData = schemaData;
		}

		public Package Package { get; private set; }

		public PackageSchemaDataDescriptor SchemaData { get; private set; }
	}
}
