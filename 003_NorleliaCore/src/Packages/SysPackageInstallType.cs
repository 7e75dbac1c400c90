namespace Norlelia.Core.Packages
{
	#region Enum: SysPackageInstallType

	/// <summary>
	/// How a package came into the workspace (SysPackage.InstallType).
	/// </summary>
	public enum SysPackageInstallType
	{
		/// <summary>Package made in the workspace.</summary>
		Default = 0,
		/// <summary>Package bound to a source control repository.</summary>
		SourceControl = 1,
		/// <summary>Package installed from a repository manifest.</summary>
		Repository = 2,
		/// <summary>Package installed from a zip (gz) archive.</summary>
		Gz = 3,
		/// <summary>Package installed as compiled assembly only.</summary>
		Binary = 4,
		/// <summary>Package checked out from source control into the workspace.</summary>
		Checkout = 5,
		/// <summary>Package of the user.</summary>
		User = 6,
		/// <summary>Package read from a manifest as already installed.</summary>
		WasInstalled = 7
	}

	#endregion
}
