namespace Norlelia.Core
{

	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Collections.ObjectModel;
	using System.Reflection;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;

	/// <summary>
	/// Менеджер схемы.
	/// </summary>	
	public interface ISchemaManager : IManager
	{
		/// <summary>
		/// Содержит текущее соединение с сервером.
		/// </summary>
		/// <value>Возвращается соединение, связанное с менеджером..</value>
		AppConnection AppConnection
		{
			// Read-only, so a manager stays bound to one application connection, which the
			// implementation supplies.
			get;
		}

		/// <summary>
		/// Идентификатор элемента схемы.
		/// </summary>
		string ItemName
		{
			get;
		}

		/// <summary>
		/// Название элемента схемы.
		/// </summary>
		string ItemCaption
		{
			get;
		}

		/// <summary>
		/// Идентификатор менеджера ресурсов.
		/// </summary>
		string ResourceManagerName
		{
			// Read-only here; the schema's localizable values are looked up under this resource
			// manager name.
			get;
		}

		/// <summary>
		/// Коллекция полных идентификаторов зависимостей.
		/// </summary>
		IEnumerable<string> CompileDependencies
		{
			// Exposed as a plain sequence, so callers get no count, indexer or way to change it
			// through this contract.
			get;
		}

		/// <summary>
		/// Событие перед добавлением элемента.
		/// </summary>
		event EventHandler<SchemaManagerItemBeforeAddEventArgs> ItemAdding;

		/// <summary>
		/// Событие после добавления элемента.
		/// </summary>
		event EventHandler<SchemaManagerItemAfterAddEventArgs> ItemAdded;

		/// <summary>
		/// Событие перед удалением элемента.
		/// </summary>
		event EventHandler<SchemaManagerItemBeforeRemoveEventArgs> ItemRemoving;

		/// <summary>
		/// Событие после удаления элемента.
		/// </summary>
		event EventHandler<SchemaManagerItemAfterRemoveEventArgs> ItemRemoved;

		/// <summary>
		/// Событие перед сохранением схемы.
		/// </summary>
		event EventHandler<SchemaManagerItemBeforeSaveEventArgs> ItemSaving;

		/// <summary>
		/// Событие после сохранения схемы.
		/// </summary>
		event EventHandler<SchemaManagerItemAfterSaveEventArgs> ItemSaved;

		/// <summary>
		/// Событие при изменении.
		/// </summary>
		event EventHandler Changed;

		/// <summary>
		/// Инициализирует менеджер схемы с входными параметрами провайдера.
		/// </summary>
		/// <param name="provider">Провайдер менеджеров.</param>
		/// <param name="configuration">Конфигурации провайдера менеджеров.</param>
		void Initialize(SchemaManagerProvider provider, SchemaManagerProviderConfigurationElement configuration);

		/// <summary> Перезагружает кэш с схемами</summary>
		void RefreshItems();

		/// <summary>
		/// Создает схему и добавляет ее в кэш схем.
		/// </summary>
		/// <param name="uid">Идентификатор схемы.</param>
		/// <param name="name">Имя схемы.</param>
		/// <param name="caption">Название схемы.</param>
		/// <param name="description">Описание схемы.</param>
		/// <param name="parentUId">Идентификатор родительской схемы.</param>
		ISchemaManagerItem AddSchema(Guid uid, string name, LocalizableString caption, LocalizableString description,
			Guid parentUId);

		/// <summary>
		/// Удаляет схему из кэша схем.
		/// </summary>
		/// <param name="uid">Идентификатор схемы.</param>
		/// <param name="userConnetion">Пользовательское соединение.</param>
		/// <returns></returns>
		Guid RemoveSchema(Guid uid, UserConnection userConnetion);

		/// <summary>
		/// Удаляет схему по уникальному идентификатору без компиляции.
		/// </summary>
		/// <param name="uid">Идентификатор схемы.</param>
		/// <param name="userConnection">Пользовательское соединение.</param>
		void RemoveItemByUId(Guid uid, UserConnection userConnection);

		/// <summary>
		/// Создает схему.
		/// </summary>
		/// <param name="name">Имя схемы.</param>
		/// <param name="baseSchema">Родительская схема.</param>
		/// <param name="userConnection">Пользовательское соединение.</param>
		/// <param name="fromMetaData">Признак загрузки схемы из метаданных.</param>
		ISchemaManagerItem CreateSchema(string name, ISchemaManagerItem baseSchema, UserConnection userConnection,
			bool fromMetaData);

		/// <summary>
		/// Создает схему.
		/// </summary>
		/// <param name="name">Имя схемы.</param>
		/// <param name="baseSchema">Родительская схема.</param>
		/// <param name="userConnection">Пользовательское соединение.</param>
		/// <param name="uid">Идентификатор схемы.</param>
		/// <param name="addToDesignItems">Добавляет ли схему в рабочую область.</param>
		ISchemaManagerItem CreateSchema(string name, ISchemaManagerItem baseSchema, UserConnection userConnection,
			Guid uid, bool addToDesignItems);

		/// <summary>
		/// Загружает или создает новую схему. При этом записывает её в рабочую область разработчика и возвращает результат. 
		/// </summary>
		/// <param name="userConnection">Пользовательское соединение.</param>
		/// <param name="realUId">Идентификатор схемы.</param>
		ISchemaManagerItem DesignSchema(UserConnection userConnection, Guid realUId);

		/// <summary>
		/// Создает дочернюю схему для схемы с заданным уникальным идентификатором. 
		/// </summary>
		/// <param name="userConnection">Пользовательское соединение.</param>
		/// <param name="parentSchemaUId">Уникальный идентификатор схемы-предка.</param>
		/// <param name="packageUId">Уникальный идентификатор пакета.</param>
		/// <param name="extendParent">Расширяет ли новая схема схему-предка.</param>
		ISchemaManagerItem CreateDesignSchema(UserConnection userConnection, Guid parentSchemaUId, Guid packageUId,
			bool extendParent);

		/// <summary>
		/// Заполняет коллекцию для компиляции.
		/// </summary>
		/// <param name="compileCollection">Коллекция схем для компиляции.</param>
		/// <param name="uid">Идентификатор схемы для исключения.</param>
		void FillSourceCollection(Collection<ISchemaManagerItem> compileCollection, Guid uid);

		/// <summary>
		/// Инициализирует схему менеджера.
		/// </summary>
		/// <param name="schemaManagerItem">Схема менеджера.</param>
		/// <param name="assembly">Сборка схемы.</param>
		IManagerItemInstance InitializeSchema(ISchemaManagerItem schemaManagerItem, Assembly assembly);

		/// <summary>
		/// Возвращает уникальный идентификатор схемы по умолчанию.
		/// </summary>
		Guid GetDefSchemaUId();

		/// <summary>
		/// Формирует уникальное имя схемы.
		/// </summary>
		/// <param name="prefix">Префикс.</param>
		string GenerateItemUniqueName(string prefix);

		/// <summary>
		/// Формирует уникальное название схемы.
		/// </summary>
		/// <param name="prefix">Префикс.</param>
		string GenerateItemUniqueCaption(string prefix);

		/// <summary>
		/// Догружает клиентскую схему для схемы с заданным идентификатором.
		/// Необходимо при наследовании на сервере клиентской схемы.
		/// </summary>
		/// <param name="userConnection">Пользовательское соединение.</param>
		/// <param name="uid">Идентификатор схемы.</param>
		ISchemaManagerItem DesignItem(UserConnection userConnection, Guid uid);

		/// <summary>
		/// Догружает клиентскую схему в пакет текущей схемы.
		/// Необходимо при изменении на сервере клиентской схемы, унаследованной от другого пакета.
		/// </summary>
		/// <param name="userConnection">Пользовательское соединение.</param>
		/// <param name="uid">Идентификатор схемы.</param>
		ISchemaManagerItem DesignItemInCustomPackage(UserConnection userConnection, Guid uid);

		/// <summary>
		/// Получает идентификатор схемы по её уникальному идентификатору.
		/// </summary>
		/// <param name="itenUId">Идентификатор схемы.</param>
		Guid GetItemIdByUId(Guid itenUId);

		/// <summary>
		/// Загружает контент для схемы.
		/// </summary>
		/// <param name="schemaUId">Идентификатор схемы.</param>
		/// <param name="userConnection">Пользовательское соединение.</param>
		Stream GetSchemaMetaData(Guid schemaUId, UserConnection userConnection);

		/// <summary>
		/// Возвращает метаданные схемы с заданным идентификатором в виде, удобочитаемом для пользователя.
		/// </summary>
		/// <param name="schemaId">Идентификатор схемы.</param>
		/// <param name="userConnection">Пользовательское соединение.</param>
		Stream GetReadableSchemaMetaData(Guid schemaId, UserConnection userConnection);

		/// <summary>
		/// Возвращает метаданные схемы в виде, удобочитаемом для пользователя.
		/// </summary>
		/// <param name="schema">Схема.</param>
		/// <param name="userConnection">Пользовательское соединение.</param>
		Stream GetReadableSchemaMetaData(MetaSchema schema, UserConnection userConnection);

		/// <summary>
		/// Возвращает метаданные схемы в виде, удобочитаемом для пользователя.
		/// </summary>
		/// <param name="schema">Схема.</param>
		/// <param name="userConnection">Пользовательское соединение.</param>
		/// <param name="toLowerCamelCase">Признак преобразования названия схемы в lower camel case.</param>
		Stream GetReadableSchemaMetaData(MetaSchema schema, UserConnection userConnection,
			bool toLowerCamelCase);

		/// <summary>
		/// Возвращает человекочитаемые метаданные схемы в виде строки.
		/// </summary>
		/// <param name="schema">Схема.</param>
		/// <param name="userConnection">Пользовательское соединение.</param>
		/// <param name="toLowerCamelCase">Признак преобразования названия схемы в lowerCamelCase.</param>
		/// <param name="formatJson">Признак форматирования JSON.</param>
		string GetReadableSchemaMetaDataText(MetaSchema schema, UserConnection userConnection,
			bool toLowerCamelCase, bool formatJson);

		/// <summary>
		/// Возвращает генератор схем бизнес-процессов.
		/// </summary>
		/// <param name="userConnection">Пользовательское соединение.</param>
		ProcessSchemaGenerator GetProcessSchemaGenerator(UserConnection userConnection);

		/// <summary>
		/// Сохраняет в базу метаданные схем менеджера.
		/// </summary>
		/// <param name="sources">Коллекция сущностей.</param>
		bool SaveSchemaSources(EntityCollection sources);

		/// <summary>
		/// Получает коллекцию сущностей метаданных схемы.
		/// </summary>
		/// <param name="uid">Идентификатор схемы.</param>
		/// <param name="schemaInSolutionUId">Идентификатор схемы для расширения.</param>
		/// <param name="userConnection">Пользовательское соединение.</param>
		/// <param name="errorMessage">Сообщение об ошибке。</param>
		EntityCollection GetSchemaSources(Guid uid, Guid schemaInSolutionUId, UserConnection userConnection,
			out string errorMessage);

		/// <summary>
		/// Инициализировать item.
		/// </summary>
		/// <param name="itemUId">Идентификатор схемы.</param>
		bool InitializeItem(Guid itemUId);

		/// <summary>
		/// Находит схему по идентификатору, если её нет в рабочей области добавляет её и возвращает.
		/// </summary>
		/// <param name="userConnection">Пользовательское соединение.</param>
		/// <param name="uid">Идентификатор схемы.</param>
		ISchemaManagerItem FindDesignItem(UserConnection userConnection, Guid uid);

		/// <summary>
		/// Получает из рабочей области схему и возвращает её.
		/// </summary>
		/// <param name="userConnection">Пользовательское соединение.</param>
		/// <param name="uid">Идентификатор схемы.</param>
		ISchemaManagerItem GetDesignItem(UserConnection userConnection, Guid uid);

		/// <summary>
		/// Сохранить измененную на клиенте схему.
		/// </summary>
		/// <param name="userConnection">Пользовательское соединение.</param>
		/// <param name="designedItem">Редактируемая схема.</param>
		/// <param name="designedItemId">Идентификатор редактируемой схемы.</param>
		void SaveDesignedItemInSessionData(UserConnection userConnection, MetaSchema designedItem,
			Guid designedItemId);

		/// <summary>
		/// Сохранить папки в которой находится схема.
		/// </summary>
		/// <param name="userConnection">Пользовательское соединение.</param>
		/// <param name="designedItemId">Идентификатор редактируемой схемы.</param>
		/// <param name="designedItemFolderId">Идентификатор папки, которая содержит редактируемую схему.</param>
		void SaveDesignedItemFolderIdInSessionData(UserConnection userConnection, Guid designedItemId,
			Guid designedItemFolderId);

		/// <summary>
		/// Сохранить идентификатор схемы в пользовательской сессии.
		/// </summary>
		/// <param name="userConnection">Пользовательское соединение.</param>
		/// <param name="uid">Идентификатор сохраняемой схемы.</param>
		/// <param name="designedItemId">Идентификатор редактируемой схемы.</param>
		void SaveDesignedItemIdInSessionData(UserConnection userConnection, Guid uid, Guid designedItemId);

		/// <summary>
		/// Сохранить идентификатор выбранного пакета в пользовательской сессии.
		/// </summary>
		/// <param name="userConnection">Пользовательское соединение.</param>
		/// <param name="uid">Идентификатор сохраняемой схемы.</param>
		/// <param name="packageId">Идентификатор пакета.</param>
		void SaveDesignedItemPackageUIdInSessionData(UserConnection userConnection, Guid uid, Guid packageId);

		/// <summary>
		/// Генерирует в базу метаданные схемы на основе полученной.
		/// </summary>
		/// <param name="sysSchemaId">Идентификатор схемы.</param>
		/// <param name="schemaManagerItem">Менеджер схемы.</param>
		/// <param name="userConnection">Пользовательское соединение.</param>
		void GenerateSchemaSources(Guid sysSchemaId, ISchemaManagerItem schemaManagerItem,
			UserConnection userConnection);

		/// <summary>
		/// Пытается сгенерировать в базу метаданные схемы на основе полученной.
		/// </summary>
		/// <param name="sysSchemaId">Идентификатор схемы.</param>
		/// <param name="schemaManagerItem">Менеджер схемы.</param>
		/// <param name="userConnection">Пользовательское соединение.</param>
		bool TryGenerateSchemaSources(Guid sysSchemaId, ISchemaManagerItem schemaManagerItem,
			UserConnection userConnection);

		/// <summary>
		/// Получает схему по идентификатору.
		/// </summary>
		/// <param name="sysSchemaUId">Идентификатор схемы.</param>
		/// <param name="userConnection">Пользовательское соединение.</param>
		ISchemaManagerItem GetItemFromMetaData(Guid sysSchemaUId, UserConnection userConnection);

		/// <summary>
		/// Получает схему по идентификатору и пакету, к которым относится схема.
		/// </summary>
		/// <param name="sysSchemaUId">Идентификатор схемы.</param>
		/// <param name="sysPackageUId">Идентификатор пакета.</param>
		/// <param name="userConnection">Пользовательское соединение.</param>
		ISchemaManagerItem GetItemFromMetaData(Guid sysSchemaUId, Guid sysPackageUId,
			UserConnection userConnection);

		/// <summary>
		/// Сохраняет метаданные элемента схемы в таблице SysSchemaSources.
		/// </summary>
		/// <param name="schemaManagerItem">Менеджер схемы.</param>
		/// <param name="schemaId">Идентификатор схемы.</param>
		/// <param name="userConnection">Пользовательское соединение.</param>
		void SaveSchemaMetaData(ISchemaManagerItem schemaManagerItem, Guid schemaId, UserConnection userConnection);

		/// <summary>
		/// Актуализирует элемент схемы из метаданных.
		/// </summary>
		/// <param name="item">Элемент схемы менеджера.</param>
		void ActualizeItemDescriptor(ISchemaManagerItem item);

		/// <summary>
		/// Хэш соли приложения для кэширования сгенерированного приложения. 
		/// </summary>
		string GetHash();
	}

}
