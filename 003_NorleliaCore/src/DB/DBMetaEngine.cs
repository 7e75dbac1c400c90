namespace Norlelia.Core.DB
{
	#region Class: DBMetaEngine

	/// <summary>
	/// Движок метаданных базы данных подключения пользователя.
	/// </summary>
	public class DBMetaEngine
	{
		#region Properties: Protected

		/// <summary>
		/// Подключение пользователя.
		/// </summary>
		protected UserConnection UserConnection { get; private set; }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Инициализирует движок метаданных для подключения пользователя.
		/// </summary>
		/// <param name="userConnection">Подключение пользователя.</param>
		public virtual void Initialize(UserConnection userConnection) {
			UserConnection = userConnection;
		}

		#endregion
	}

	#endregion
}
