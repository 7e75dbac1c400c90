/*
 * Carries the details of one failed item of a package install: the kind of operation, the item's
 * name and unique id, its package, and the exception raised. All values are set by the constructor
 * and are read-only afterwards.
 */
namespace Norlelia.Core.Packages
{
	using System;

	#region Class: InstallErrorEventArgs

	/// <summary>
	/// Arguments of an item that a package install operation failed on.
	/// </summary>
	public class InstallErrorEventArgs : EventArgs
	{

		#region Constructors: Public

		public InstallErrorEventArgs(PackageInstallOperationType operationType, string name, string packageName,
				Guid uid, Exception exception) {
			OperationType = operationType;
			Name = name;
			PackageName = packageName;
			UId = uid;
			Exception = exception;
		}

		#endregion

		#region Properties: Public

		public PackageInstallOperationType OperationType { get; private set; }

		public string Name { get; private set; }

		public string PackageName { get; private set; }

		public Guid UId { get; private set; }

		public Exception Exception { get; private set; }

		#endregion

	}

	#endregion
}
