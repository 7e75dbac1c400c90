namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq.Expressions;
	using Norlelia.Common;

	/// <summary>
	/// Определяет пользовательские настройки элемента схемы.
	/// </summary>
	public interface IUIDataSerializable
	{
		/// <summary>
		/// Записывает Пользовательские данные для сериализации.
		/// </summary>
		/// <param name="writer">Объект записи.</param>
		void WriteUIData(DataWriter writer);

		/// <summary>
		/// Записывает Пользовательские данные для сериализации.
		/// </summary>
		/// <param name="writer">Объект записи.</param>
		/// <param name="propertyName">Идентификатор свойства.</param>
		void WriteUIPropertyData(DataWriter writer, string propertyName);

		/// <summary>
		/// Считывает Пользовательские данные для сериализации.
		/// </summary>
		/// <param name="reader">Объект для чтения.</param>
		void ReadUIData(DataReader reader);
	}

	/// <summary>
	/// Представляет интерфейс обработчика рецепта.
	/// </summary>
	public interface ITempalteSerializable
	{
		/// <summary>
		/// Записывает данные рецепта.
		/// </summary>
		/// <param name="writer">Объект записи.</param>
		void WriteTemplateData(DataWriter writer);

		/// <summary>
		/// Считывает данные рецепта методом сериализации.
		/// </summary>
		/// <param name="reader">Объект для чтения.</param>
		void ReadTemplateData(DataReader reader);
	}


	/// <summary>
	/// Представляет интерфейс, определяющий доступ к экземпляру схемы.
	/// </summary>
	/// <typeparam name="TSchemaManagerSchema">Тип схемы менеджера.</typeparam>
	public interface ISchemaManagerSchema<TSchemaManagerSchema>
		where TSchemaManagerSchema : ISchemaManagerSchema<TSchemaManagerSchema>, IManagerItemInstance
	{
		/// <summary>
		/// Уникальный идентификатор объекта схемы.
		/// </summary>
		/// <value> Возвращается идентификатор объекта схемы.</value>
		Guid UId
		{
			// Settable on the instance so it can be copied from or realigned with the owning item.
			get; set;
		}

		/// <summary>
		/// Имя объекта схемы.
		/// </summary>
		/// <value> Возвращается имя объекта схемы. </value>
		string Name
		{
			get; set;
		}

		/// <summary>
		/// Признак корпусной схемы.
		/// </summary>
		bool IsCoreSchema
		{
			get; set;
		}

		/// <summary>
		/// Заголовок схемы.
		/// </summary>
		/// <value>Заголовок схемы на различных языках.</value>
		LocalizableString Caption
		{
			get; set;
		}

		/// <summary>
		/// Значение, представляющее описание схемы.
		/// </summary>
		/// <value>Возвращается значение, определяющее описание схемы.</value>
		LocalizableString Description
		{
			get; set;
		}

		/// <summary>
		/// Уникальный идентификатор родительской схемы.
		/// </summary>
		/// <value> Возвращается уникальный идентификатор родительской схемы. </value>
		Guid ParentSchemaUId
		{
			get; set;
		}

		/// <summary>
		/// Родительская схема.
		/// </summary>
		/// <value>Значение - экземпляр родительской схемы типа <typeparamref name="TSchemaManagerSchema"/>.</value>
		TSchemaManagerSchema ParentSchema
		{
			// Typed with the same self-referencing parameter, so a parent is always the same
			// concrete schema type as its child.
			get; set;
		}

		/// <summary>
		/// Менеджер ресурсов владельца.
		/// </summary>
		/// <value>Значение — объект менеджера ресурсов в котором находится схема.</value>
		IResourceManager ResourceManager
		{
			get; set;
		}

		/// <summary>
		/// Коллекция уникальных идентификаторов общих схем.
		/// </summary>
		Collection<Guid> ReferenceSchemaUIds
		{
			// A Collection, unlike the item's Guid-keyed dictionary, so nothing here prevents a
			// UId from being added twice.
			get;
		}

		/// <summary>
		/// Инициализирует первичную информацию схемы.
		/// </summary>
		void InitializePrimaryInfo();

		/// <summary>
		/// Устанавливает наследование по умолчанию.
		/// </summary>
		void SetDefInheritance();

		/// <summary> Назначает родительскую схему.</summary>
		/// <param name="parentSchema">Родительская схема.</param>
		/// <returns>Признак того, была ли назначена новая родительская схему.</returns>
		bool AssignParentSchema(TSchemaManagerSchema parentSchema);

		/// <summary>
		/// Инициализирует локализуемые свойства схемы для указанного менеджера ресурсов и имени группы.
		/// </summary>
		/// <param name="resourceManagerName">Имя менеджера ресурсов.</param>
		/// <param name="resourceGroupName">Уникальный идентификатор группы ресурсов.</param>
		void InitializeLocalizableValues(string resourceManagerName, string resourceGroupName);

		/// <summary>
		/// Инициализирует локализуемые свойства схемы для указанного менеджера ресурсов.
		/// </summary>
		/// <param name="resourceManagerName">Имя менеджера ресурсов.</param>
		void InitializeLocalizableValues(string resourceManagerName);

		/// <summary>
		/// Возвращает коллекцию текстовых значений схемного свойства, сохраняемых в ресурсах схемы.
		/// </summary>
		/// <param name="values">Коллекция текстовых значений.</param>
		void GetLocalizableValues(ICollection<LocalizableValue> values);

		/// <summary>
		/// Возвращает коллекцию текстовых значений схемного свойства, сохраняемых в ресурсах схемы.
		/// </summary>
		/// <param name="values">Коллекция текстовых значений.</param>
		/// <param name="includeInherited">Включать аследованные значения.</param>
		void GetLocalizableValues(ICollection<LocalizableValue> values, bool includeInherited);
	}

	/// <summary>
	/// Предоставляет доступ к экземпляру схемы.
	/// </summary>
	/// <typeparam name="TSchemaManagerSchema">Тип схемы менеджера.</typeparam>
	public interface ISchemaManagerItem<TSchemaManagerSchema> : ISchemaManagerItem, IManagerItem<TSchemaManagerSchema>, ICloneable
		where TSchemaManagerSchema : Schema, ISchemaManagerSchema<TSchemaManagerSchema>, IManagerItemInstance, ICloneable
	{
		/// <summary>
		/// Абсолютно точно возвращает экземпляр схемы.
		/// </summary>
		TSchemaManagerSchema ForceGetInstance();

		/// <summary>
		/// Присваивает параметры элемента схемы <paramref name="source"/>.
		/// </summary>
		/// <param name="source">Элемент схемы.</param>
		void Assign(ISchemaManagerItem<TSchemaManagerSchema> source);

		/// <summary>
		/// Присваивает параметры элемента схемы <paramref name="source"/>.
		/// </summary>
		/// <param name="source">Схема.</param>
		void Assign(TSchemaManagerSchema source);

		/// <summary>
		/// Перезаписывает бизнес-параметры элемента схемы.
		/// </summary>
		/// <param name="source">Бизнес-параметры.</param>
		void AssignExtraProperties(ExtraPropertyCollection source);

		/// <summary>
		/// Перезаписывает пользовательские бизнес свойства.
		/// </summary>
		/// <param name="source">Пользовательские свойства элемента схемы.</param>
		void AssignUserProperties(UserPropertyCollection source);

		/// <summary>
		/// Очищает инициализированные данные схемы.
		/// </summary>
		void DropInstance();

		/// <summary>
		/// Возвращает неполную копию объекта.
		/// </summary>
		/// <returns> Копия объекта. </returns>
		object CloneShallow();

		/// <summary>
		/// Устанавливает значение свойства.
		/// </summary>
		/// <typeparam name="TValue">Тип свойства.</typeparam>
		/// <param name="propertyExpression">Выражение для чтения значения свойства.</param>
		/// <param name="value">Значение свойства.</param>
		void SetPropertyValue<TValue>(Expression<Func<TSchemaManagerSchema, TValue>> propertyExpression, TValue value);

		/// <summary>
		/// Возвращает значение свойства.
		/// </summary>
		/// <typeparam name="TValue">Тип свойства.</typeparam>
		/// <param name="propertyExpression">Выражение для чтения значения свойства.</param>
		TValue GetPropertyValue<TValue>(Expression<Func<TSchemaManagerSchema, TValue>> propertyExpression);
	}
}
