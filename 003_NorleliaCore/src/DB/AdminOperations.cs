namespace Norlelia.Core.DB
{
	using Norlelia.Common;
	using Norlelia.Core.Configuration;

	/// <summary>
	/// Класс-помощник для работы с правами доступа на уровне БД.
	/// </summary>
	public class AdminOperations {
		/// <summary>
		/// Право на доступ к записи на чтение.
		/// </summary>
		public const string CanSelectEverything = "CanSelectEverything";

		/// <summary>
		/// Право на доступ к записи на добавление.
		/// </summary>
		public const string CanInsertEverything = "CanInsertEverything";

		/// <summary>
		/// Право на доступ к записи на обновление/редактирование.
		/// </summary>
		public const string CanUpdateEverything = "CanUpdateEverything";

		/// <summary>
		/// Право на доступ к записи на удаление.
		/// </summary>
		public const string CanDeleteEverything = "CanDeleteEverything";

		/// <summary>
		/// Преобразует тип права доступа из перечисления <see cref="EntitySchemaRecordRightOperation" /> в строку,
		/// соответствующую типу в таблице SysAdminOperation.
		/// </summary>
		public static string FromEntitySchemaRecordRightOperation(EntitySchemaRecordRightOperation operation) {
			// Only read, edit and delete map to an operation code; any other value, including one
			// cast from an undefined integer, throws UnsupportedTypeException. There is no insert
			// mapping here, so CanInsertEverything is never returned.
			switch (operation) {
				case EntitySchemaRecordRightOperation.Read:
					return CanSelectEverything;
				case EntitySchemaRecordRightOperation.Edit:
					return CanUpdateEverything;
				case EntitySchemaRecordRightOperation.Delete:
					return CanDeleteEverything;
				default:
					// The exception message carries the operation's name, or its number when the
					// value is undefined.
					throw new UnsupportedTypeException(operation.ToString());
			}
		}
	}
}
