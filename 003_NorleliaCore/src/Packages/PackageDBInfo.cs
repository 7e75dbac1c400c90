/*
 * Carries the record Id, UId, name, maintainer and install type of one package row, all fixed by
 * the constructor. PackageDBDeterminer.GetIsPackageWritable reads Maintainer and InstallType from
 * it.
 */
namespace Norlelia.Core.Packages
{
	using System;

	#region Class: PackageDBInfo

	/// <summary>
	/// A package as recorded in the database (SysPackage row).
	/// </summary>
	public class PackageDBInfo
	{

		#region Constructors: Public

		public PackageDBInfo(Guid id, Guid uid, string name, string maintainer, SysPackageInstallType installType) {
			Id = id;
			UId = uid;
			Name = name;
			Maintainer = maintainer;
			InstallType = installType;
		}

		#endregion

		#region Properties: Public

		public Guid Id { get; private set; }

		public Guid UId { get; private set; }

		public string Name { get; private set; }

		public string Maintainer { get; private set; }

		public SysPackageInstallType InstallType { get; private set; }

		#endregion

	}

	#endregion
}
