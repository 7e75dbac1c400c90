using System;
namespace Norlelia.Core.Translation
{
	using System;

	/// <summary>
	/// Интерфейс провайдера ресурсов.
	/// </summary>
	public interface IResourceProvider
	{
		/// <summary>
		/// Запись данных в источник ресурсов.
		/// </summary>
		/// <param name="item">Локализуемое значение</param>
		/// <returns>Действие записи значения</returns>
		/// <exception cref="ArgumentNullException">Аргумент item является пустой ссылкой null.</exception>
		IActionResult WriteLocalizableValue(ILocalizableItem item);

		/// <summary>
		/// Чтение данных из источника ресурсов.
		/// </summary>
		/// <param name="dateFrom">Дата загрузки</param>
		/// <param name="readMethod">Метод, обрабатывающий прочитывание данных
		/// для каждого локализованного значения</param>
		/// <exception cref="ArgumentNullException">Аргумент readMethod является пустой ссылкой null.</exception>
		void ReadLocalizableValues(DateTime dateFrom, Action<ILocalizableItem> readMethod);

		/// <summary>
		/// Has no parameters and no return value, and the interface states no order relative to
		/// reads and writes, so callers cannot count on when writes take effect in the source.
		/// </summary>
		void Actualize();

	}
}
