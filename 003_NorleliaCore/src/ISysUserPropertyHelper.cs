namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Программный интерфейс для работы с пользовательскими настройками компонентов схемы. 
	/// </summary>
	public interface ISysUserPropertyHelper
	{
		/// <summary>
		/// Возвращает пользовательские настройки компонентов схемы для указанного пользователя.
		/// </summary>
		/// <param name="managerName">Тип менеджера схемы.</param>
		/// <param name="workspaceId">Идентификатор условия среды.</param>
		Dictionary<Guid, Dictionary<string, string>> GetProperties(string managerName, Guid workspaceId);

		/// <summary>
		/// Возвращает пользовательские настройки компонента схемы.
		/// </summary>
		/// <param name="managerItem">Айтем схемы.</param>
		Dictionary<string, string> GetProperties(ISchemaManagerItem managerItem);

		/// <summary>
		/// Возвращает пользовательскую настройку компонента схемы.
		/// </summary>
		/// <param name="managerItem">Элемент схемы.</param>
		/// <param name="propertyName">Имя пользовательской настройки.</param>
		string GetProperty(ISchemaManagerItem managerItem, string propertyName);

		/// <summary>
		/// Устанавливает пользовательские настройки компонента схемы.
		/// </summary>
		/// <param name="item">Элемент схемы.</param>
		/// <param name="properties">Пользовательские настройки компонента схемы.</param>
		/// <param name="invalidate">Признак инвалидации схемы.</param>
		void SetProperties(ISchemaManagerItem item, Dictionary<string, string> properties,
			bool invalidate = true);

		/// <summary>
		/// Устанавливает пользовательскую настройку компонента схемы по имени свойства.
		/// </summary>
		/// <param name="managerItem">Элемент схемы.</param>
		/// <param name="propertyName">Имя пользовательской настройки.</param>
		/// <param name="propertyValue">Значение пользовательской настройки.</param>
		/// <param name="invalidate">Признак инвалидации схемы.</param>
		void SetProperty(ISchemaManagerItem managerItem, string propertyName, string propertyValue, bool invalidate);

		/// <summary>
		/// Устанавливает пользовательскую настройку компонента схемы по имени свойства.
		/// </summary>
		/// <param name="managerItem">Элемент схемы.</param>
		/// <param name="propertyName">Имя пользовательской настройки.</param>
		/// <param name="propertyValue">Значение пользовательской настройки.</param>
		void SetProperty(ISchemaManagerItem managerItem, string propertyName, string propertyValue);
	}
}
