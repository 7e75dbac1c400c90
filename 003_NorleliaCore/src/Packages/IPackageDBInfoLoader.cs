/*
 * Loads package database info and passes the PackageDBInfo values to a caller's callback.
 */
using System;
namespace Norlelia.Core.Packages
{
	internal interface IPackageDBInfoLoader
	{
		void Load(Action<PackageDBInfo> action);
	}
}
