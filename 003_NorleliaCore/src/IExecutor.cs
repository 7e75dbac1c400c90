namespace Norlelia.Core
{
	using Norlelia.Common;
	using Norlelia.Core.Configuration;

	/// <summary>
	/// Contract for code run once under a given user connection.
	/// </summary>
	public interface IExecutor {

		#region Methods: Public

		/// <summary>
		/// Запускает метод...
		/// </summary>
		/// <param name="userConnection">Экземпляр объекта <see cref="UserConnection" />.</param>
		void Execute(UserConnection userConnection);

		#endregion
	}
}
