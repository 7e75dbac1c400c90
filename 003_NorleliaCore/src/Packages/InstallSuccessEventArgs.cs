/*
 * Carries, for one item installed by a package install operation, the operation type, the item
 * name, the owning package name and the item UId; all are set by the constructor and are read-only
 * to handlers.
 */
namespace Norlelia.Core.Packages
{
	using System;

	#region Class: InstallSuccessEventArgs

	/// <summary>
	/// Arguments of an item installed by a package install operation.
	/// </summary>
	public class InstallSuccessEventArgs : EventArgs
	{

		#region Constructors: Public

		public InstallSuccessEventArgs(PackageInstallOperationType operationType, string name, string packageName,
				Guid uid) {
			OperationType = operationType;
			Name = name;
			PackageName = packageName;
			UId = uid;
		}

		#endregion

		#region Properties: Public

		public PackageInstallOperationType OperationType { get; private set; }

		public string Name { get; private set; }

		public string PackageName { get; private set; }

		public Guid UId { get; private set; }

		#endregion

	}

	#endregion
}
