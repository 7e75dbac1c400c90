/*
 * Installs and uninstalls apps. Install works from a source path into a destination path under
 * install options, takes an installed-app info record, and returns a bool. Uninstall works through
 * a system package manager by app id, takes a caller-supplied list for error messages, and has
 * options that default to null. IInstalledAppInfo carries the name, code, zip package name,
 * maintainer, support contact, last update time, various links, and whether a license is required.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Norlelia.Common;
using Norlelia.Common.Json;
using File = System.IO.File;
using Norlelia.Core.Factories;
using Norlelia.Common.Resources;
namespace Norlelia.Core.Packages
{
	internal interface IAppInstaller
	{
		bool Install(string sourcePath, string destinationPath, PackageInstallOptions installOptions, IInstalledAppInfo installedAppInfo);
		bool Uninstall(ISystemPackageManager systemPackageManager, Guid appId, IList<string> errorMessages, PackageInstallOptions installOptions = null);
	}
	internal interface IInstalledAppInfo
	{
		string Name { get; set; }
		string Code { get; set; }
		string ZipPackageName { get; set; }
		string Maintainer { get; set; }
		string SupportEmail { get; set; }
		DateTime LastUpdate { get; set; }
		string MarketplaceLink { get; set; }
		string FileLink { get; set; }
		string HelpLink { get; set; }
		string OrderLink { get; set; }
		bool IsLicenseRequired { get; set; }
	}
}
