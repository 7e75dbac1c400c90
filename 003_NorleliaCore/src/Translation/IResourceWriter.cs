using System;
namespace Norlelia.Core.Translation
{

	/// <summary>
	/// Интерфейс записи ресурсов.
	/// </summary>
	internal interface IResourceWriter
	{

		/// <summary>
		/// Запись данных в источник ресурсов.
		/// </summary>
		/// <param name="key">Ключ ресурса</param>
		/// <param name="value">Значение</param>
		/// <param name="cultureId">Идентификатор культуры</param>
		/// <returns>Действие записи значения</returns>
		/// <exception cref="ArgumentNullException">Аргумент key является пустой ссылкой null.</exception>
		/// <exception cref="ArgumentNullException">Аргумент value является пустой ссылкой null.</exception>
		/// <exception cref="ArgumentException">cultureId имеет значение Guid.Empty.</exception>
		IActionResult WriteLocalizableValue(string key, string value, Guid cultureId);

		/// <summary>
		/// Takes no arguments, so anything it acts on must be kept by the writer from earlier
		/// WriteLocalizableValue calls.
		/// </summary>
		void Actualize();

	}
}
