/*
 * Decides from its database info whether a package is writable, and returns the default user
 * package UId and the custom package UId.
 */
using System;
using Norlelia.Common;
using Norlelia.Core.Factories;
namespace Norlelia.Core.Packages
{
	internal interface IPackageDBDeterminer
	{
		bool GetIsPackageWritable(PackageDBInfo packageInfo);
		Guid GetDefaultUserPackageUId();
		Guid GetCustomPackageUId();
	}
}
