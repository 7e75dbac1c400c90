namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using Norlelia.Core.DB;

	#region Class: PackageDBStorageUtilities

	/// <summary>
	/// Reading helpers of the package tables.
	/// </summary>
	internal static class PackageDBStorageUtilities
	{

		#region Methods: Internal

		/// <summary>
		/// Runs the select on the connection of the user and calls the action for each row.
		/// </summary>
		internal static void ReadRows(UserConnection userConnection, Select select, Action<IDataReader> rowAction) {
			using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
				ReadRows(dbExecutor, select, rowAction);
			}
		}

		internal static void ReadRows(DBExecutor dbExecutor, Select select, Action<IDataReader> rowAction) {
			using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
				while (reader.Read()) {
					rowAction(reader);
				}
			}
		}

		internal static T GetValue<T>(IDataReader reader, string columnName) {
			int ordinal = reader.GetOrdinal(columnName);
			if (reader.IsDBNull(ordinal)) {
				return default(T);
			}
			object value = reader.GetValue(ordinal);
			Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (type.IsEnum) {
				return (T)Enum.ToObject(type, Convert.ToInt32(value));
			}
			if (type == typeof(Guid) && !(value is Guid)) {
				return (T)(object)new Guid(value.ToString());
			}
			return value is T ? (T)value : (T)Convert.ChangeType(value, type);
		}

		/// <summary>
		/// Record identifiers of the packages of the workspace of the user, by package UId.
		/// </summary>
		internal static Dictionary<Guid, Guid> GetPackageUIdToIdMap(UserConnection userConnection) {
			return GetPackageUIdToIdMap(userConnection, userConnection.Workspace.Id);
		}

		internal static Dictionary<Guid, Guid> GetPackageUIdToIdMap(UserConnection userConnection, Guid workspaceId) {
			var result = new Dictionary<Guid, Guid>();
			var select = (Select)new Select(userConnection)
				.Column("Id").Column("UId")
				.From("SysPackage")
				.Where("SysWorkspaceId").IsEqual(Column.Parameter(workspaceId));
			ReadRows(userConnection, select, reader => {
				result[GetValue<Guid>(reader, "UId")] = GetValue<Guid>(reader, "Id");
			});
			return result;
		}

		#endregion

	}

	#endregion
}
