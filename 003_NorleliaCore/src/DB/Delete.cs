namespace Norlelia.Core.DB
{
	#region Class: Delete

	/// <summary>
	/// Представляет класс, предназначенный для выполнения SQL-запроса на удаление данных.
	/// </summary>
	public class Delete : Query, IDBCommand
	{
		#region Constructors: Internal

		internal Delete() {
		}

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Инициализация нового экземпляра класса <see cref="Delete"/>.
		/// </summary>
		/// <param name="userConnection">Подключение к базе данных.</param>
		public Delete(UserConnection userConnection) {
			UserConnection = userConnection;
		}

		/// <summary>
		/// Инициализация нового экземпляра класса <see cref="Delete"/> на основании источника данных.
		/// </summary>
		/// <param name="source"><see cref="Delete"/> Запрос-источник данных.</param>
		public Delete(Delete source) : base(source) {
			// Only Source is copied here. The base constructor copies the rest, and a null Source
			// stays null in the copy.
			if (source.Source != null) {
				// The source is copied instead of shared, so a later From call on either query
				// does not change the other.
				Source = new ModifyQuerySource(source.Source);
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Источник, из которого удаляются данные.
		/// </summary>
		public ModifyQuerySource Source {
			get; set;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Получает SQL-запрос, готовый к выполнению.
		/// </summary>
		/// <returns>SQL-запрос, готовый к выполнению.</returns>
		public override string GetSqlText() {
			// Parameters are set up before the text is rendered, so the engine sees the current
			// parameter set.
			InitializeParameters();
			return DBEngine.GetQuerySqlText(this);
		}

		/// <summary>
		/// Предоставляет объекту возможность построить в <see cref="System.Text.StringBuilder" /> SQL-запрос, готовый к выполнению.
		/// </summary>
		/// <param name="sb">Объект класса <see cref="System.Text.StringBuilder" />, который используется для построения SQL-запроса.
		/// </param>
		public override void BuildSqlText(System.Text.StringBuilder sb) {
			// This follows the same order as GetSqlText: parameters are set up first, then the
			// text is appended to sb.
			InitializeParameters();
			DBEngine.BuildQuerySqlText(sb, this);
		}

		/// <summary>
		/// Создает новый объект, который является копией экземпляра.
		/// </summary>
		/// <returns>Новый объект, который является копией экземпляра.</returns>
		public override object Clone() {
			return new Delete(this);
		}

		/// <summary>
		/// Задает таблицу, из которой необходимо удалить данные.
		/// </summary>
		/// <param name="schemaName">Название схемы, из которой необходимо удалить данные.</param>
		/// <returns>Запрос на удаление данных.</returns>
		public Delete From(string schemaName) {
			// Each call replaces any previous source. Only the last From call takes effect.
			Source = new ModifyQuerySource(schemaName);
			return this;
		}

		/// <summary>
		/// Задает таблицу, из которой необходимо удалить данные.
		/// </summary>
		/// <param name="source"><see cref="ModifyQuerySource"/> Источник удаления данных.</param>
		/// <returns>Запрос на удаление данных.</returns>
		public Delete From(ModifyQuerySource source) {
			// The given object is stored by reference, so later changes to it show up in this
			// query.
			Source = source;
			return this;
		}

		#endregion
	}

	#endregion
}
