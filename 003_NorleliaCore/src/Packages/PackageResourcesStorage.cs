/*
 * Base for resource storages. Derived classes implement Save and report failures for single items
 * through HandleItemOperationException, which logs the exception and records it by descriptor in
 * ItemErrors.
 */
using System;
using Common.Logging;
using Norlelia.Common;
using Norlelia.Core.Configuration;
using Norlelia.Core.DB;
using Norlelia.Core.Entities;
using Norlelia.IO;

namespace Norlelia.Core.Packages
{
	#region Class: PackageResourcesStorage

	internal abstract class PackageResourcesStorage : IPackageResourcesStorage
	{

		#region Fields: Private

		private readonly ILog _log = LogManager.GetLogger<PackageResourcesStorage>();
		private PackageStorageItemErrors _itemErrors;

		#endregion

		#region Properties: Public

		public PackageStorageItemErrors ItemErrors {
			get {
				// The error collection is created on first access over an empty storage array, so
				// reading ItemErrors never returns null.
				return _itemErrors ?? (_itemErrors = new PackageStorageItemErrors(new PackageStorage[0]));
			}
		}

		#endregion

		#region Methods: Protected

		protected void HandleItemOperationException(Descriptor descriptor, Exception exception) {
			_log.Error(exception);
			// A descriptor that already has a recorded error is not added again, but every
			// exception is still logged.
			ItemErrors.AddIfNotExists(descriptor, exception);
		}

		#endregion

		#region Methods: Public

		public abstract void Save();

		#endregion

	}

	#endregion

}
