namespace Norlelia.Core
{
	using System.Collections.Generic;

	/// <summary>
	/// Диспетчер схем менеджеров.
	/// </summary>
	internal interface ISchemaManagerProvider
	{
		/// <summary>
		/// Возвращает имена всех менеджеров схем.
		/// </summary>
		IEnumerable<string> ManagerNames
		{
			// Names listed here are the keys that GetManager and RefreshManager accept.
			get;
		}

		/// <summary>
		/// Возвращает менеджер схем с заданным именем.
		/// </summary>
		/// <param name="managerName">Имя менеджера схем.</param>
		ISchemaManager GetManager(string managerName);

		/// <summary>
		/// Обновляет менеджер схем с заданным именем.
		/// </summary>
		/// <param name="managerName">Имя менеджера схем.</param>
		void RefreshManager(string managerName);

		/// <summary>
		/// Очищает кэш менеджеров схем.
		/// </summary>
		void ClearCache();
	}
}
