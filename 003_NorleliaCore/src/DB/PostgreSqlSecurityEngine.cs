namespace Norlelia.Core.DB
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;

	#region Class: PostgreSqlSecurityEngine

	/// <summary>
	/// Движок прав доступа для PostgreSQL.
	/// </summary>
	public class PostgreSqlSecurityEngine : DBSecurityEngine
	{
		#region Methods: Private

		private Select CreateUserRoleExistsSelect(Guid userId, string rightsSourceAlias) {
			return new Select(UserConnection)
				.Column(Column.Const(1))
				.From("SysAdminUnitInRole")
				.Where("SysAdminUnitInRole", "SysAdminUnitId").IsEqual(new QueryParameter("CurrentUserIdParam", userId))
				.And("SysAdminUnitInRole", "SysAdminUnitRoleId").IsEqual(rightsSourceAlias, "SysAdminUnitId") as Select;
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Возвращает условие запроса с учетом запрещающих прав: из записей прав ролей пользователя на
		/// запись и операцию действует запись с наименьшей позицией (наивысшим приоритетом), и запись
		/// видна, только если ее уровень не ниже разрешающего.
		/// </summary>
		/// <param name="options">Опции получения записей схемы по праву операции Объекта.</param>
		protected override QueryCondition GetRecordsByRightConditionUseDenyRecordRights(RecordsByRightOptions options) {
			var result = new QueryCondition();
			string recordRightsSchemaName = options.RightEntitySchemaName;
			const string minPositionAlias = "MinRightPosition";
			Guid userId = options.UserId.ValueIsNullOrEmpty() ? CurrentUserId : options.UserId;
			var operation = (int)options.Operation;
			var minPositionSelect = new Select(UserConnection)
				.Column(Func.Min(minPositionAlias, "Position"))
				.From(recordRightsSchemaName).As(minPositionAlias)
				.Where(minPositionAlias, "RecordId").IsEqual(recordRightsSchemaName, "RecordId")
				.And(minPositionAlias, "Operation").IsEqual(Column.Parameter(operation))
				.And().Exists(CreateUserRoleExistsSelect(userId, minPositionAlias)) as Select;
			var recordSelect = new Select(UserConnection)
				.Column(Column.Const(null))
				.From(recordRightsSchemaName)
				.Where(recordRightsSchemaName, "RecordId").IsEqual(options.EntitySchemaSourceAlias, options.PrimaryColumnName)
				.And(recordRightsSchemaName, "Operation").IsEqual(Column.Parameter(operation))
				.And().Exists(CreateUserRoleExistsSelect(userId, recordRightsSchemaName))
				.And(recordRightsSchemaName, "Position").IsEqual(minPositionSelect)
				.And(recordRightsSchemaName, "RightLevel")
					.IsGreaterOrEqual(Column.Const((int)EntitySchemaRecordRightLevel.Allow)) as Select;
			result.Exists(recordSelect);
			return result;
		}

		#endregion
	}

	#endregion
}
