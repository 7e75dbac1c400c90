/*
 * Helpers that read telephony settings for the message library named by the SysMsgLib system
 * setting. Each opens a DB connection, reads at most the first row, and returns an empty string
 * when no row is found.
 */
namespace Norlelia.Nui.ServiceModel.WebService
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;

	/// <summary>
	/// Telephony config utilities.
	/// </summary>
	internal static class TelephonyConfigUtilities
	{
		#region Methods: Internal

		internal static string GetConnectionParams(UserConnection userConnection) {
			// The setting is unboxed straight to Guid, so it must hold a Guid value.
			var sysMsgLibId = (Guid)SysSettings.GetValue(userConnection, "SysMsgLib");
			Select select = new Select(userConnection)
				.Column("ConnectionParams")
				.From("SysMsgUserSettings").As("S")
				.Where("S", "UserId").IsEqual(Column.Parameter(userConnection.CurrentUser.Id))
				.And("S", "SysMsgLibId").IsEqual(Column.Parameter(sysMsgLibId)) as Select;
			using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
				using (var selectReader = select.ExecuteReader(dbExecutor)) {
					if (selectReader.Read()) {
						int ordinal = selectReader.GetOrdinal("ConnectionParams");
						// A NULL column also yields an empty string, so callers cannot tell it
						// apart from a missing row.
						return selectReader.IsDBNull(ordinal) ? string.Empty : selectReader.GetString(ordinal);
					}
				}
			}
			return string.Empty;
		}

		internal static string GetLibAssemblyName(UserConnection userConnection) {
			var sysMsgLibId =  (Guid)SysSettings.GetValue(userConnection, "SysMsgLib");
			Select select = new Select(userConnection)
				.Column("FullClassName")
				.From("SysMsgLib").As("S")
				.Where("S", "Id").IsEqual(Column.Parameter(sysMsgLibId)) as Select;
			using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
				using (var selectReader = select.ExecuteReader(dbExecutor)) {
					if (selectReader.Read()) {
						return selectReader.GetColumnValue<string>("FullClassName");
					}
				}
			}
			return string.Empty;
		}

		#endregion
	}
}
