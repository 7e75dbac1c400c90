using System.Collections.Generic;
using System.IO;

namespace Norlelia.Core.ServiceModelContract.PackageInstaller
{
	using Norlelia.Core.Applications;
	using Norlelia.Core.Applications.Abstractions.Installation;
	using Norlelia.Core.Packages;
	using Norlelia.Core.Packages.Validation;

	/// <summary>
	/// Provides an internal methods for a package installing.
	/// </summary>
	internal interface IPackageInstallerServiceInternal
	{

		/// <summary>
		/// Uploads ZIP package to server.
		/// </summary>
		/// <param name="uploadingFileInfo">Information about the uploading package file.</param>
		void UploadPackage(IUploadFileInfo uploadingFileInfo);

		/// <summary>
		/// Installs ZIP package copied to server.
		/// </summary>
		/// <param name="zipPackageName">Package file name.</param>
		/// <returns>True if install was successful; false otherwise.</returns>
		bool InstallPackage(string zipPackageName);

		/// <summary>
		/// Validates the specified package to compatibility with application.
		/// </summary>
		/// <param name="appInfo">
		/// Info about installing package from file and dependent packages.
		/// </param>
		/// <returns>Validation result.</returns>
		PackageValidation Validate(InstalledAppInfo appInfo);

		/// <summary>
		/// Creates ZIP package with backup to server.
		/// </summary>
		/// <param name="zipPackageName">Package file name.</param>
		void CreateBackup(string zipPackageName);

		/// <summary>
		/// Creates backup (zip file) from the database and file system.
		/// </summary>
		/// <param name="appInfo">Inforamtion about the application to make backup from.</param>
		void CreateBackup(InstalledAppInfo appInfo);

		/// <summary>
		/// Gets logfile.
		/// </summary>
		/// <returns>Logs.</returns>
		Stream GetLogFile();

		/// <summary>
		/// Gets file name for logs.
		/// </summary>
		/// <returns>Logfile name.</returns>
		string GetLogFileName();

		/// <summary>
		/// Restores application and database from backup file (zip - archive).
		/// </summary>
		/// <param name="appCode">Code of application.</param>
		/// <returns>Success result.</returns>
		bool RestoreFromBackup(string appCode);

		/// <summary>
		/// Restores application and database from backup file (zip - archive).
		/// </summary>
		/// <param name="installPackageData">Install package data.</param>
		/// <param name="ignoreSqlScriptBackwardCompatibilityCheck">
		/// Skip the backward compatibility check of the SQL script.
		/// </param>
		/// <returns>Success result.</returns>
		bool RestoreFromBackup(bool installPackageData, bool ignoreSqlScriptBackwardCompatibilityCheck);

		/// <summary>
		/// Returns stream with zipped packages.
		/// </summary>
		/// <param name="packageNames">Package names list.</param>
		Stream GetZipPackages(IList<string> packageNames);
	}
}
