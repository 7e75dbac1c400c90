using System;
using System.Collections.Generic;

namespace Norlelia.Core.ServiceModelContract.PackageInstaller
{
	using Norlelia.Core.Applications;
	using Norlelia.Core.Applications.Abstractions.Installation;
	using Norlelia.Core.Applications.Installation;

	/// <summary>
	/// Provides an internal methods for application installing.
	/// </summary>
	internal interface IAppInstallerServiceInternal
	{
		/// <summary>
		/// Retrieves app package.
		/// </summary>
		/// <param name="uri">Uri of package file.</param>
		/// <returns>True if download is completed.</returns>
		bool DownloadApp(Uri uri);
		
		/// <summary>
		/// Installs ZIP package. Allows to use options specified in <see cref="InstalledAppInfo"/> object.
		/// </summary>
		/// <param name="installedAppInfo">
		/// Object containing additional params for installation (like product validation,
		/// license files or templates).
		/// </param>
		/// <param name="checkCompilationErrors">Perform compilation check when installation is completed.</param>
		/// <param name="ignoreAdvancedDependencyCheck"> true - ignore check; false - do not ignore check.</param>
		/// <returns>True if install was successful; false otherwise.</returns>
		bool InstallApp(IInstalledAppInfo installedAppInfo, bool checkCompilationErrors, 
			bool ignoreAdvancedDependencyCheck = false);

		/// <summary>
		/// Uninstall and delete package.
		/// </summary>
		/// <param name="appId">Id of package.</param>
		/// <param name="errorMessages">List of errors while package uninstalling.</param>
		/// <returns>True if uninstall and delete is completed.</returns>
		bool UninstallApp(Guid appId, IList<string> errorMessages);

		/// <summary>
		/// Deletes app.
		/// </summary>
		/// <param name="packageName">External name of package.</param>
		/// <param name="errorMessages">List of errors while package deleting.</param>
		/// <returns>True if package is deleted.</returns>
		bool DeletePackage(string packageName, IList<string> errorMessages);

		/// <summary>
		/// Makes an order of new license for <paramref name="appInfo"/>.
		/// </summary>
		/// <param name="appInfo">Information about app for which need to make an order of new license.</param>
		/// <param name="licManager">Instance of Lic Manager.</param>
		/// <param name="webLicRequest">Instance of web lic request, which will be used to send request to lic service.</param>
		/// <returns>Result of the operation on making an order of the app license.</returns>
		AddTrialLicenseResult OrderAppLicense(IInstalledAppInfo appInfo, ILicManager licManager,
			IWebLicRequest webLicRequest);

		/// <summary>
		/// Creates the application.
		/// </summary>
		/// <param name="appInfo">Information about the app to create.</param>
		/// <returns>Result of the app sellezon.</returns>
		Norlelia.Core.Applications.Abstractions.Sellezon.AppSellezonResult CreateApp(Norlelia.Core.Applications.Abstractions.Sellezon.INewAppInfo appInfo);

		/// <summary>
		/// Returns information about already installed and already downloaded packages.
		/// </summary>
		/// <param name="appValidationInfos">
		/// Object containing list of applications which are specified in workspace configuration file.
		/// </param>
		/// <returns>Info about installed packages</returns>
		[Obsolete("8.3.1 | Method is not in use and will be removed in upcoming releases."
			+ " Use AppInstallInfoResponse GetInstallInfoFromDescriptors(ApplicationDescriptorInfoRequest"
			+ " applicationDescriptorInfoRequest) instead")]
		ICollection<AppInstallInfo> Validate(ApplicationValidationInfo[] appValidationInfos);
	}
}
