namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using Norlelia.Common;

	/// <summary>
	/// Содержит неизменные данные (определение) элемента схемы. Используется непосредственно менеджерами и в конструкторе схем.
	/// </summary>
	public interface ISchemaManagerItem : IManagerItem
	{
		/// <summary>
		/// Содержит текущее пользовательское соединение с сервером.
		/// </summary>
		/// <value> Возвращает пользовательское соединение.</value>
		UserConnection UserConnection
		{
			// Settable, unlike the manager's connection, so an item can be rebound to another
			// user's connection.
			get; set;
		}

		/// <summary>
		/// Определяет, инициализирован ли экземпляр схемы.
		/// </summary>
		/// <value>Если свойство возвращает true, то экземпляр схемы инициализирован.</value>
		bool IsInstanceInitialized
		{
			get;
		}

		/// <summary>
		/// Значение свойства возвращает короткое имя типа.
		/// </summary>
		/// <value>Возвращает строку, которая является именем типа.</value>
		string TypeName
		{
			get;
		}

		/// <summary>
		/// Имя менеджера-владельца схемы.
		/// </summary>
		/// <value>Значение — строка, содержащая имя менеджера.</value>
		string ManagerName
		{
			// Writable so an item can be reassigned to the manager that owns it.
			get;
			set;
		}

		/// <summary>
		/// Родительский идентификатор.
		/// </summary>
		/// <value> Значение - Guid. </value>
		Guid ParentUId
		{
			get;
			set;
		}

		/// <summary> Идентификатор пользователя.</summary>
		/// <value> Значение - Guid. </value>			
		Guid UserId
		{
			get;
			set;
		}

		/// <summary> Идентификатор папки.</summary>
		/// <value> Значение - Guid. </value>			
		Guid FolderId
		{
			get;
			set;
		}

		/// <summary> Флаг корпусной схемы.</summary>
		bool IsCoreSchema
		{
			get;
			set;
		}

		/// <summary>
		/// Коллекция уникальных идентификаторов общих схем.
		/// </summary>
		/// <value>Значение — словарь уникальных идентификаторов общих схем.</value>
		Dictionary<Guid, string> ReferenceSchemaUIds
		{
			// Keyed by schema UId, so each referenced schema can appear at most once, unlike the
			// instance-level Collection of UIds.
			get;
		}

		/// <summary>
		/// Дополнительные настройки элемента схемы.
		/// </summary>
		/// <value>Значение — коллекция настроек элемента схемы.</value>
		ExtraPropertyCollection ExtraProperties
		{
			get;
		}

		/// <summary>
		/// Пользовательские настройки элемента схемы.
		/// </summary>
		/// <value>Значение — коллекция настроек элемента пользователя.</value>
		UserPropertyCollection UserProperties
		{
			get;
		}

		/// <summary>
		/// Сборка, содержащая класс. Этот атрибут содержит сборку, включающую класс, описывающий элемент схемы менеджера.
		/// </summary>
		/// <value>Возвращается сборка, содержащая класс.</value>
		Assembly Assembly
		{
			get; set;
		}

		/// <summary>
		/// Количество ссылок на сборку элемента схемы.
		/// </summary>
		int AssemblyRefCount
		{
			// Read-only; only the implementation changes the count as the item's assembly gains or
			// loses references.
			get;
		}

		/// <summary>
		/// Описание элемента схемы.
		/// </summary>
		/// <value>Значение для поля.</value>
		LocalizableString Description
		{
			get; set;
		}

		/// <summary>
		/// Значение свойства возвращает идентификатор схемы-владельца, содержащей схему данного типа для расширения.
		/// </summary>
		[Obsolete]
		Guid SysSchemaInSolutionId
		{
			// Marked obsolete, so every use raises a compiler warning; prefer ExtendParent
			// together with PackageUId.
			get; set;
		}

		/// <summary>
		/// Управляет расширением родительской схемы.
		/// </summary>
		bool ExtendParent
		{
			get; set;
		}

		/// <summary>
		/// Уникальный идентификатор пакета.
		/// </summary>
		Guid PackageUId
		{
			get; set;
		}

		/// <summary>
		/// Имя пакета.
		/// </summary>
		string PackageName
		{
			get; set;
		}

		/// <summary>
		/// Позиция пакета в приложении.
		/// </summary>
		int PackagePosition
		{
			// Position of the owning package within the application, kept alongside the package's
			// UId and name.
			get; set;
		}

		/// <summary>
		/// Описатель схемы.
		/// </summary>
		/// <value>Значение — объект описателя схемы.</value>
		SchemaManagerItemDescriptor Descriptor
		{
			get; set;
		}

		/// <summary>
		/// Значение свойства возвращает уникальный идентификатор элемента схемы для переименования и для копирования редактируемой схемы.
		/// </summary>
		Guid RealParentItemUId
		{
			get; set;
		}

		/// <summary>
		/// Значение свойства возвращает запрет расширения всего объекта.
		/// </summary>
		bool DenyExtending
		{
			get; set;
		}

		/// <summary> Флаг включения метаданных зависимостей в ресурсы схемы.</summary>
		bool IncludeDependenciesSource
		{
			get; set;
		}

		/// <summary> Дата изменения метаданных схемы.</summary>		
		DateTime ModifiedOn
		{
			// Tracked separately from ResourceModifiedOn, so metadata and resources can change
			// independently.
			get;
			set;
		}

		/// <summary> Дата изменения ресурсов схемы.</summary>		
		DateTime ResourceModifiedOn
		{
			get;
			set;
		}

		/// <summary> Контрольный хэш метаданных схемы.</summary>		
		string Checksum
		{
			// Stored as a string, and writable so it can be refreshed whenever the metadata is
			// saved again.
			get;
			set;
		}

		/// <summary>
		/// Возвращает хэш.
		/// </summary>
		string GetHash();

		/// <summary>
		/// Очистка инициализированных данных.
		/// </summary>
		void Invalidate();
	}
}
