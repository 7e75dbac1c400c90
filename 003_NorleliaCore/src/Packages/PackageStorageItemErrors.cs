/*
 * Collects per-descriptor storage errors, seeding the list from the ItemErrors of the given
 * storages in argument order and skipping later additions that repeat an existing entry.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	[Serializable]
	internal class PackageStorageItemError
	{
		public PackageStorageItemError(Descriptor descriptor, Exception exception) {
			Descriptor = descriptor;
			Exception = exception;
		}

		public Descriptor Descriptor;
		public Exception Exception;
	}

	[Serializable]
	internal class PackageStorageItemErrors : List<PackageStorageItemError>
	{

		public PackageStorageItemErrors(params PackageStorage[] packageStorages) {
			foreach (PackageStorage packageStorage in packageStorages) {
				AddRange(packageStorage.ItemErrors);
			}
		}

		private bool DoesErrorExist(Descriptor descriptor, Exception exception) {
			// An entry repeats when its descriptor compares equal with == and its exception has
			// the same type and message.
			return this.Any(x => x.Descriptor == descriptor && x.Exception.GetType() == exception.GetType() &&
				x.Exception.Message == exception.Message);
		}

		public bool Contains(Guid uid) {
			// Matches on descriptor UId only, whatever the exception.
			return this.Any(packageStorageItemError => packageStorageItemError.Descriptor.UId == uid);
		}


		public void AddIfNotExists(Descriptor descriptor, Exception exception) {
			if (!DoesErrorExist(descriptor, exception)) {
				this.Add(new PackageStorageItemError(descriptor, exception));
			}
		}
	}
}
