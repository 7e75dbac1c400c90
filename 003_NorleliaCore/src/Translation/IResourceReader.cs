using System;
namespace Norlelia.Core.Translation
{
	using System;

	/// <summary>
	/// Интерфейс ридера ресурсов.
	/// </summary>
	internal interface IResourceReader
	{

		/// <summary>
		/// Чтение данных из источника ресурсов.
		/// </summary>
		/// <param name="dateFrom">Дата загрузки</param>
		/// <param name="readMethod">Метод, обрабатывающий прочитывание данных
		/// для каждого локализованного значения</param>
		/// <exception cref="ArgumentNullException">Аргумент readMethod является пустой ссылкой null.</exception>
		void ReadLocalizableValues(DateTime dateFrom, Action<ILocalizableItem> readMethod);

	}
}
