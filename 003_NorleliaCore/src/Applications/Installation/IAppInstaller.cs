namespace Norlelia.Core.Applications.Installation
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Core.Packages;

	#region Interface: IAppInstaller

	/// <summary>
	/// Installs and removes applications of the configuration.
	/// </summary>
	internal interface IAppInstaller
	{
		/// <summary>
		/// Installs the application that <paramref name="installParameters"/> describe.
		/// </summary>
		bool Install(AppInstallParameters installParameters);

		/// <summary>
		/// Removes the application <paramref name="appId"/>; errors come back in <paramref name="errorMessages"/>.
		/// </summary>
		bool Uninstall(ISystemPackageManager systemPackageManager, Guid appId, IList<string> errorMessages);

		/// <summary>
		/// Removes the package <paramref name="packageName"/>; errors come back in <paramref name="errorMessages"/>.
		/// </summary>
		bool DeletePackage(IPackageManager packageManager, string packageName, IList<string> errorMessages);

		/// <summary>
		/// Returns whether the application <paramref name="appCode"/> was installed with an error, and its id.
		/// </summary>
		bool IsAppInstalledWithError(string appCode, out Guid appId);
	}

	#endregion
}
