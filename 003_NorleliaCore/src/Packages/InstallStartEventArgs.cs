namespace Norlelia.Core.Packages
{
	using System;

	#region Class: InstallStartEventArgs

	/// <summary>
	/// Arguments of the start of a package install operation.
	/// </summary>
	public class InstallStartEventArgs : EventArgs
	{

		#region Constructors: Public

		public InstallStartEventArgs(PackageInstallOperationType operationType) {
			OperationType = operationType;
		}

		#endregion

		#region Properties: Public

		public PackageInstallOperationType OperationType { get; private set; }

		#endregion

	}

	#endregion
}
