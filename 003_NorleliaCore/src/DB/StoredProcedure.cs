namespace Norlelia.Core.DB
{
	using System.Text;

	#region Class: StoredProcedure

	/// <summary>
	/// Вызов хранимой процедуры (функции) базы данных с параметрами, заданными методами WithParameter.
	/// </summary>
	public class StoredProcedure : BaseStoredProcedure, IDBCommand
	{
		#region Constructors: Public

		/// <summary>
		/// Инициализирует вызов процедуры с указанным именем.
		/// </summary>
		/// <param name="userConnection">Подключение пользователя.</param>
		/// <param name="name">Имя процедуры.</param>
		public StoredProcedure(UserConnection userConnection, string name) : base(userConnection, name) {
		}

		/// <summary>
		/// Инициализирует копию вызова процедуры.
		/// </summary>
		/// <param name="source">Вызов-источник.</param>
		public StoredProcedure(StoredProcedure source) : base(source) {
		}

		#endregion

		#region Methods: Public

		/// <inheritdoc />
		public override object Clone() {
			return new StoredProcedure(this);
		}

		/// <inheritdoc />
		public override string GetSqlText() {
			InitializeParameters();
			return DBEngine.GetQuerySqlText(this);
		}

		/// <inheritdoc />
		public override void BuildSqlText(StringBuilder sb) {
			InitializeParameters();
			DBEngine.BuildQuerySqlText(sb, this);
		}

		/// <summary>
		/// Выполняет процедуру на собственном подключении.
		/// </summary>
		public int Execute() {
			using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
				return Execute(dbExecutor);
			}
		}

		/// <summary>
		/// Выполняет процедуру указанным исполнителем.
		/// </summary>
		/// <param name="dbExecutor">Исполнитель запросов.</param>
		public int Execute(DBExecutor dbExecutor) {
			string sqlText = GetSqlText();
			return HasParameters ? dbExecutor.Execute(sqlText, Parameters) : dbExecutor.Execute(sqlText);
		}

		#endregion
	}

	#endregion
}
