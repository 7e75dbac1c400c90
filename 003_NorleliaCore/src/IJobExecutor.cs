namespace Norlelia.Core
{
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;

	/// <summary>
	/// Задает методы для возможности безопасного списания выполнения длительных задач.
	/// </summary>
	public interface IJobExecutor {

		#region Methods: Public

		/// <summary>
		/// Запускает метод...
		/// </summary>
		/// <param name="userConnection">Экземпляр объекта <see cref="UserConnection"/>.</param>
		/// <param name="parameters">Переданные параметры.</param>
		void Execute(UserConnection userConnection, IDictionary<string, object> parameters);
		#endregion
	}
}
