namespace Norlelia.Core.Configuration
{

	/// <summary>
	/// Уровень прав на колонку схемы объекта.
	/// </summary>
	public enum EntitySchemaColumnRightLevel
	{
		/// <summary>
		/// Deny is 0, so an unset column right level means no access.
		/// </summary>
		Deny,
		CanRead,
		CanEdit,
		All
	}

	/// <summary>
	/// Уровень прав на операцию с записью.
	/// </summary>
	public enum EntitySchemaRecordOperationRightLevel
	{
		/// <summary>
		/// Deny is 0, so an unset level means the operation is refused.
		/// </summary>
		Deny,
		Allow,
		AllowAndGrant
	}

	/// <summary>
	/// Уровень прав на запись.
	/// </summary>
	public enum EntitySchemaRecordRightLevel
	{
		/// <summary>
		/// Members match EntitySchemaRecordOperationRightLevel name for name and value for value.
		/// </summary>
		Deny,
		Allow,
		AllowAndGrant
	}

	/// <summary>
	/// Операция с записью.
	/// </summary>
	public enum EntitySchemaRecordRightOperation
	{
		Read,
		Edit,
		Delete
	}

	/// <summary>
	/// Тип ссылки.
	/// </summary>
	public enum LinkType
	{
		Registration,
		PasswordRecovery
	}

	/// <summary>
	/// Результат операции.
	/// </summary>
	public enum OperationResult
	{
		/// <summary>
		/// Success and failure outcomes share one enum; LoginError and AccessDenied record
		/// failures.
		/// </summary>
		Add,
		Edit,
		Delete,
		Login,
		LoginError,
		SessionEnd,
		AccessDenied
	}

	/// <summary>
	/// Тип операции.
	/// </summary>
	public enum OperationType
	{
		AdminUser,
		AdminUnitAdmin,
		AdminUserRole,
		AdminEntitySchema,
		AdminEntitySchemaOperation,
		AdminEntitySchemaExternalService,
		AdminEntitySchemaRecordDefRight,
		AdminEntitySchemaColumn,
		AdminOperation,
		AdminSettings,
		AdminOperationAudit,
		AdminClientIP,
		UserAuthorization,
		UserSession,
		GetEntitySchemaOperationRights
	}

	/// <summary>
	/// Тип свойства.
	/// </summary>
	public enum PropertyType
	{
		String,
		Integer,
		Numeric,
		Date,
		DateTime,
		Time,
		Boolean,
		List,
		LocalizableString,
		Object,
		// Kinds that PageSchemaGenerator writes as their JSON text: Mixed (no type is given it) and Standard,
		// the booleans (true, false).
		Mixed,
		Standard = Boolean
	}

	/// <summary>
	/// Состояние хранимого объекта.
	/// </summary>
	public enum StoringObjectState
	{
		/// <summary>
		/// NotChanged is 0, so a freshly defaulted object counts as unchanged.
		/// </summary>
		NotChanged,
		// The name that SysSettings uses, for the same state.
		NotSet = NotChanged,
		New,
		Changed,
		Deleted
	}

	/// <summary>
	/// Тип использования ссылки на схему объекта.
	/// </summary>
	public enum SysEntitySchemaReferenceUsageType
	{
		General,
		Advanced,
		None
	}

	/// <summary>
	/// Тип лицензии.
	/// </summary>
	public enum SysLicType
	{
		Personal,
		Competitive,
		Server
	}

	/// <summary>
	/// Результат проверки пользователя.
	/// </summary>
	public enum UserValidateResult
	{
		Success,
		InvalidLogin,
		InvalidPassword,
		Blocked,
		NotActive
	}
}
