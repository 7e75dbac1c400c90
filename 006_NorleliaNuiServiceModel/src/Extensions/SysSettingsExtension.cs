/*
 * Loads a system setting and, when loading fails but the setting itself exists, inserts a default
 * value row for the general root admin unit group and loads again. The id and code overloads
 * follow the same steps; the code one resolves the id by subquery inside the insert.
 */
namespace Norlelia.Nui.ServiceModel.Extensions
{
	using System;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;

	internal static class SysSettingsExtension
	{
		#region Methods: Internal

		internal static bool FetchOrCreate(this SysSettings source, Guid id) {
			if (source.FetchFromDB(id)) {
				return true;
			}
			// A missing setting returns false, so no value row is written for it.
			if (!source.ExistInDB(id)) {
				return false;
			}
			var insert = new Insert(source.UserConnection)
				.Into("SysSettingsValue")
				.Set("SysSettingsId", Column.Parameter(id))
				.Set("SysAdminUnitId", Column.Parameter(source.UserConnection.GeneralRootAdminUnitGroupId))
				.Set("Position", Column.Parameter(int.MaxValue))
				.Set("IsDef", Column.Parameter(true));
			var rowsAffected = insert.Execute();
			// True only when the insert wrote a row and the second fetch succeeded.
			return rowsAffected > 0 && source.FetchFromDB(id);
		}

		internal static bool FetchOrCreate(this SysSettings source, string code) {
			if (source.FetchFromDB("Code", code)) {
				return true;
			}
			if (!source.ExistInDB("Code", code)) {
				return false;
			}
			// This select supplies SysSettingsId from the Code match, so no separate read for the
			// id is needed.
			var select = new Select(source.UserConnection)
				.Column("Id")
				.From("SysSettings")
				.Where("Code").IsEqual(Column.Parameter(code)) as Select;
			var insert = new Insert(source.UserConnection)
				.Into("SysSettingsValue")
				.Set("SysSettingsId", select)
				.Set("SysAdminUnitId", Column.Parameter(source.UserConnection.GeneralRootAdminUnitGroupId))
				.Set("Position", Column.Parameter(int.MaxValue))
				.Set("IsDef", Column.Parameter(true));
			return insert.Execute() > 0 && source.FetchFromDB("Code", code);
		}
		#endregion
	}
}
