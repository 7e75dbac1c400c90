/*
 * Reads every SysPackage row belonging to the current workspace and passes each one, as a
 * PackageDBInfo, to a callback supplied by the caller.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Data;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;

	internal class PackageDBInfoLoader : IPackageDBInfoLoader
	{
		#region Fields: Private

		private readonly IQueryExecutor _queryExecutor;
		private readonly IAppInfo _appInfo;

		#endregion

		#region Constructors: Public

		public PackageDBInfoLoader(IQueryExecutor queryExecutor, IAppInfo appInfo)
		{
			ValidateUtilities.CheckArgumentNull(queryExecutor, "queryExecutor");
			ValidateUtilities.CheckArgumentNull(appInfo, "appInfo");
			_queryExecutor = queryExecutor;
			_appInfo = appInfo;
		}

		#endregion

		#region Methods: Public

		public void Load(Action<PackageDBInfo> action)
		{
			// The workspace id is passed as a query parameter, so only this application's
			// workspace packages are returned.
			var packageSelect = new Select()
				.Column("SysPackage", "Id").As("Id")
				.Column("SysPackage", "UId").As("UId")
				.Column("SysPackage", "Name").As("Name")
				.Column("SysPackage", "Maintainer").As("Maintainer")
				.Column("SysPackage", "InstallType").As("InstallType")
				.From("SysPackage")
				.Where("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(_appInfo.WorkspaceId));
			// The callback runs for each row while the reader is still open. Nothing is collected,
			// so the caller decides what to keep.
			_queryExecutor.ExecuteReader(packageSelect, reader => {
				while (reader.Read()) {
					var name = reader.GetColumnValue<string>("Name");
					var id = reader.GetColumnValue<Guid>("Id");
					var uid = reader.GetColumnValue<Guid>("UId");
					var maintainer = reader.GetColumnValue<string>("Maintainer");
					// InstallType is read directly as the SysPackageInstallType enum.
					var type = reader.GetColumnValue<SysPackageInstallType>("InstallType");
					var packageInfo = new PackageDBInfo(id, uid, name, maintainer, type);
					action(packageInfo);
				}
			});
		}

		#endregion
	}
}
