namespace Norlelia.Common.Culture
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Интерфейс провайдера данных о культурах.
    /// </summary>
	internal interface ISysCultureProvider
	{
		/// <summary>
		/// Возвращает информацию о культурах, используемых в БД согласно установленному приоритету.
		/// </summary>
		/// <returns>Первая культура в списке с успешной попыткой загрузки из БД. В случае если все культуры недоступны, возвращает первую культуру из списка.</returns>
		CultureInfo GetDefaultCulture();

		/// <summary>
		/// Возвращает информацию о доступных в приложении культурах.
		/// </summary>
		Dictionary<CultureInfo, Guid> GetAvailableCultures();

		/// <summary>
		/// Возвращает идентификатор культуры по имени культуры.
		/// </summary>
		/// <returns>Уникальный идентификатор культуры.</returns>
		/// <param name="cultureName">Название культуры.</param>
		Guid GetCultureIdByName(string cultureName);
	}
}
