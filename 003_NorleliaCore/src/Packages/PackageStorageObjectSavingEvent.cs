/*
 * Event argument types for package storage saving notifications. Each holds the package, and the
 * schema variant also holds the schema descriptor. All values are set once in the constructor.
 */
using System;

namespace Norlelia.Core.Packages
{
	public class PackageStoragePackageSavingEventArgs : EventArgs
	{
		public PackageStoragePackageSavingEventArgs(Package package) {
			Package = package;
		}

		public Package Package { get; private set; }
	}

	public class PackageStorageSchemaSavingEventArgs : EventArgs
	{
		public PackageStorageSchemaSavingEventArgs(Package package, SchemaDescriptor schema) {
			Package = package;
			Schema = schema;
		}

		public Package Package { get; private set; }
		public SchemaDescriptor Schema { get; private set; }
	}

	public class PackageStorageResourceSavingEventArgs : EventArgs
	{
		public PackageStorageResourceSavingEventArgs(Package package) {
			Package = package;
		}

		public Package Package { get; private set; }
	}
}
