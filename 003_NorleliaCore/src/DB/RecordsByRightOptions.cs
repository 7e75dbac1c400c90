namespace Norlelia.Core.DB
{
	using System;
	using System.Collections.Generic;
	using Configuration;

	/// <summary>
	/// Параметры для получения токена отбора данных.
	/// </summary>
	public class RecordsByRightOptions
	{
		/// <summary>
		/// Исходная схема сущности.
		/// </summary>
		public string EntitySchemaName { get; set; }

		/// <summary>
		/// Схема сущности, на записи которой распространяются права.
		/// </summary>
		public string RightEntitySchemaName { get; set; }

		/// <summary>
		/// Алиас исходной схемы сущности.
		/// </summary>
		public string EntitySchemaSourceAlias { get; set; }

		/// <summary>
		/// Колонка в запросе к схеме исходной сущности, к которой будет применен фильтр по правам.
		/// </summary>
		public string PrimaryColumnName { get; set; }

		/// <summary>
		/// Запрашиваемое право.
		/// </summary>
		public EntitySchemaRecordRightOperation Operation { get; set; }

		/// <summary>
		/// Идентификатор проверяемого пользователя или роли.
		/// </summary>
		public Guid UserId { get; set; }

		/// <summary>
		/// Включает проверку запретов.
		/// </summary>
		public bool UseDenyRecordRights { get; set; }

		/// <summary>
		/// Колонки запроса.
		/// </summary>
		public IEnumerable<string> QueryColumnNames { get; set; }
	}
}
