/*
 * Installs packages from a source path into a destination path under install options and returns a
 * bool. It also exposes the UIds of the installed packages.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using Norlelia.Common;
using Norlelia.Common.Json;
using Norlelia.Core.Configuration;
using Norlelia.Core.OperationLog;
using Norlelia.Core.Store;
using Norlelia.Core.DB;
using Norlelia.Core.Factories;
using Norlelia.Core.Metadata;
using System.Runtime.Caching;
namespace Norlelia.Core.Packages
{
	internal interface IPackageZipInstaller
	{
		IEnumerable<Guid> InstalledPackageUIds { get; }
		bool Install(string sourcePath, string destinationPath, PackageInstallOptions installOptions);
	}
}
