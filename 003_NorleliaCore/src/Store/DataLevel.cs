namespace Norlelia.Core.Store
{
	/// <summary>
	/// Уровни хранения данных в хранилище.
	/// </summary>
	public enum DataLevel {
		/// <summary>
		/// На уровне запроса.
		/// </summary>
		Request,

		/// <summary>
		/// На уровне сессии.
		/// </summary>
		Session,

		/// <summary>
		/// На уровне приложения.
		/// </summary>
		Application
	}
}
