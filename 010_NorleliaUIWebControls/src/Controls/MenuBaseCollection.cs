namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Text;
	using System.Web;
	using System.Web.UI;
	using Newtonsoft.Json;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;

	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	/// <summary>
	/// Базовый класс меню.
	/// </summary>
	[PageDesigner(typeof(MenuBaseCollectionPageDesigner))]
	[DesignModeClass(UsageType = DesignModeUsageType.Server)]
	public class MenuBaseCollection : ItemsCollection<BaseMenuItem>, IDesignItem, IContainerControl,
		IPageSchemaControlInstance
	{
		#region Constructors: Public

		/// <summary>
		/// Создает экземпляр класса <see cref="MenuBaseCollection"/>.
		/// </summary>
		public MenuBaseCollection() {
			// Items added before Owner is set see single-item mode; MenuPanel.Menu then overwrites
			// this with the panel's own SingleItemMode value.
			SingleItemMode = true;
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Рефренс на ScriptManager.
		/// </summary>
		protected ScriptManager ScriptManager {
			get {
				if (_scriptManager == null) {
					// Looks up a control whose ID is literally "ScriptManager" on the owner's
					// page; if none exists the cached value stays null and every script method
					// below throws. The lookup is retried on each access until one is found.
					_scriptManager = Owner.Page.FindControl("ScriptManager") as ScriptManager;
				}
				return _scriptManager;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Признак того, что элемент видимый.
		/// </summary>
		public virtual bool IsVisibleControl {
			get {
				return false;
			}
		}

		/// <summary>
		/// Получает коллекцию свойств, изменение которых требует 
		/// пересоздание и повторную инициализацию DOM узла.
		/// </summary>
		/// <value>
		/// Коллекция свойств, изменение которых требует 
		/// пересоздание и повторную инициализацию DOM узла.
		/// </value>
		public virtual Collection<string> CaptionDependences {
			get {
				return _captionDependences;
			}
		}

		/// <summary>
		/// Родительский элемент.
		/// </summary>
		public Control Owner {
			get;
			set;
		}

		/// <summary>
		/// Параметры подключения.
		/// </summary>
		public AppConnection AppConnection {
			get {
				if (_appConnection == null) {
					// Without a parent schema the connection comes from application state under
					// the key "AppConnection"; with one, ParentSchema is cast to PageSchema, so
					// any other IMetaSchema implementation throws an invalid cast here.
					_appConnection = (ParentSchema == null)
						? HttpContext.Current.Application["AppConnection"] as AppConnection
						: ((PageSchema)ParentSchema).SchemaManagerProvider.Workspace.AppConnection;
				}
				return _appConnection;
			}
		}

		#endregion

		#region Fields: Private

		private ScriptManager _scriptManager;
		private AppConnection _appConnection;
		private LocalizableString _caption;
		/// <summary>
		/// Static and shared by every instance, so adding to this collection changes the caption
		/// dependences of all menus.
		/// </summary>
		private static readonly Collection<string> _captionDependences = new Collection<string> { "Name" };
		private bool _isIsInheritedInitialized;
		private bool _isInherited;
		private bool _isIsOverrideInitialized;
		private bool _isOverride;

		#endregion

		#region Properties: Public

		/// <summary>
		/// Идентификатор элемента.
		/// </summary>
		public string ID {
			get;
			set;
		}

		/// <summary>
		/// Уникальный идентификатор.
		/// </summary>
		public Guid UId {
			get;
			set;
		}

		/// <summary>
		/// Название.
		/// </summary>
		public string Name {
			get;
			set;
		}

		/// <summary>
		/// Описание элемента схемы.
		/// </summary>
		public LocalizableString Caption {
			get {
				return _caption ?? (_caption = new LocalizableString());
			}
			set {
				_caption = LocalizableString.Merge(_caption, value);
			}
		}

		/// <summary>
		/// Признак того, является ли схема наследником другой схемы.
		/// </summary>
		public bool IsInherited {
			get {
				// The cached result is only stored once a parent schema exists; while ParentSchema
				// is null the answer is false and is recomputed on the next call.
				if (_isIsInheritedInitialized) {
					return _isInherited;
				}
				if (ParentSchema == null) {
					return false;
				}
				// An item counts as inherited when it was created in a schema other than its
				// current parent, e.g. created in schema A and shown under schema B.
				_isInherited = !CreatedInSchemaUId.Equals(ParentSchema.UId);
				_isIsInheritedInitialized = true;
				return _isInherited;
			}
		}

		/// <summary>
		/// Признак того, является ли схема переопределением другой схемы.
		/// </summary>
		public bool IsOverride {
			get {
				if (_isIsOverrideInitialized) {
					return _isOverride;
				}
				// As with IsInherited, a null parent gives false without caching, so a later
				// parent assignment is still honoured.
				if (ParentSchema == null) {
					return false;
				}
				// Override means the current parent modified the item but did not create it:
				// modified in B, created in A, parent B gives true.
				_isOverride = ModifiedInSchemaUId.Equals(ParentSchema.UId) && !ModifiedInSchemaUId.Equals(CreatedInSchemaUId);
				_isIsOverrideInitialized = true;
				return _isOverride;
			}
		}

		/// <summary>
		/// Уникальный идентификатор схемы, в которой создан элемент.
		/// </summary>
		public Guid CreatedInSchemaUId {
			get;
			set;
		}

		/// <summary>
		/// Уникальный идентификатор схемы, в которой изменен элемент.
		/// </summary>
		public Guid ModifiedInSchemaUId {
			get;
			set;
		}

		/// <summary>
		/// Породивший схему.
		/// </summary>
		public IMetaSchema ParentSchema {
			get {
				return _parentSchema;
			}
			set {
				_parentSchema = value;
				// Propagation to inner properties and items happens only in design mode; set
				// IsDesignMode before ParentSchema, or children keep their old schema.
				if (IsDesignMode) {
					InitializeInnerPropertiesParentSchema();
				}
			}
		}

		/// <summary>
		/// Признак режима дизайна.
		/// </summary>
		public bool IsDesignMode {
			get;
			set;
		}

		private IMetaSchema _parentSchema;

		#endregion

		#region Methods: Private

		private void CheckAjax()
		{
			// The script methods below only make sense in an asynchronous request, where the
			// queued script is sent back and run on an already rendered menu.
			if (!Ext.IsAjaxRequest) {
				throw new NotSupportedException(new LocalizableString(
					"Norlelia.UI.WebControls", "PageSchemaControl.Exception.NotSupportedActionThrowNotAjax"));
			}
		}

		private void InitializeInnerPropertiesParentSchema() {
			// The first schema assignment stamps both created and modified schema with the
			// parent's UId; later assignments leave them as they are.
			if (GuidUtilities.IsEmpty(CreatedInSchemaUId)) {
				CreatedInSchemaUId = ModifiedInSchemaUId = _parentSchema.UId;
			}
			DesignModeClassDescriptor descriptor = AppConnection.DesignModeClassResolver.ResolveClass(GetType(),
				DesignModeItemKind.ComponentProperty, DesignModeUsageType.Designer);
			foreach (DesignModePropertyDescriptor property in descriptor.InnerProperties) {
				// Every inner property reported by the descriptor must hold an IDesignItem
				// instance; a null value or another type fails on the next line.
				var designItemValue = property.PropertyInfo.GetValue(this, null) as IDesignItem;
				designItemValue.IsDesignMode = IsDesignMode;
				designItemValue.ParentSchema = _parentSchema;
			}
			// The collection itself is enumerated, so every element must implement IDesignItem or
			// the cast in the loop throws.
			var enumerableItems = this;
			if (enumerableItems != null) {
				foreach (IDesignItem designItem in enumerableItems) {
					designItem.IsDesignMode = IsDesignMode;
					designItem.ParentSchema = _parentSchema;
				}
			}
		}

		#endregion


		/// <summary>
		/// Добавление скрипта в ScriptManager.
		/// Добавляет пункт меню с заголовком.
		/// </summary>
		/// <param name="menuItem">Уже добавленный в коллекцию пункт меню.</param>
		public void AddCaptionItem(BaseMenuItem menuItem) {
			// Unlike the overloads below, this one skips the asynchronous-request check and does
			// not call onContentChanged.
			var script = new StringBuilder(256);
			// The item is first published as a global window variable under its ClientID, then
			// added to the client menu by that reference, so the two lines must stay in this
			// order.
			script.AppendFormat("window.{0} = {1};\n", menuItem.ClientID, menuItem.GenerateControlScript(true));
			script.AppendFormat("{0}.getMenu().addItem(window.{1});\n", Owner.ClientID, menuItem.ClientID);
			ScriptManager.AddScript(script.ToString());
		}
		
		/// <summary>
		/// Принудительное разворачивание родительской саб-панели меню.
		/// </summary>
		public void ExpandMenu() {
			ScriptManager.AddScript(Owner.ClientID + ".expandMenu(false);\n");
		}

		/// <summary>
		/// Добавление скрипта в ScriptManager.
		/// Добавляет пункт меню с заголовком.
		/// </summary>
		/// <param name="id">Идентификатор.</param>
		/// <param name="caption">Надпись.</param>
		public void AddCaptionItem(string id, string caption) {
			CheckAjax();
			// Id and caption go through JSON serialization so quotes or line breaks in them cannot
			// break the generated script; onContentChanged lets the panel react to the new
			// content.
			ScriptManager.AddScript("{0}.getMenu().addCaptionItem({1},{2},null);{0}.onContentChanged();",
				Owner.ClientID, Json.Serialize(id), Json.Serialize(caption));
		}
		
		/// <summary>
		/// Добавление скрипта в ScriptManager.
		/// Добавляет пункт меню с заголовком.
		/// </summary>
		/// <param name="caption">Надпись.</param>
		public void AddCaptionItem(string caption) {
			CheckAjax();
			ScriptManager.AddScript("{0}.getMenu().addCaptionItem(null,{1},null);{0}.onContentChanged();",
				Owner.ClientID, Json.Serialize(caption));
		}
		
		/// <summary>
		/// Добавление скрипта в ScriptManager.
		/// Добавляет пункт меню с заголовком.
		/// </summary>
		/// <param name="id">Идентификатор.</param>
		/// <param name="caption">Надпись.</param>
		/// <param name="configValues">Дополнительные параметры.</param>
		public void AddCaptionItem(string id, string caption, ConfigValueCollection configValues) {
			CheckAjax();
			ScriptManager.AddScript("{0}.getMenu().addCaptionItem({1},{2},{3});{0}.onContentChanged();",
				Owner.ClientID, Json.Serialize(id), Json.Serialize(caption), configValues.ToJson());
		}
		
		/// <summary>
		/// Добавление скрипта в ScriptManager.
		/// Добавляет пункт меню с заголовком.
		/// </summary>
		/// <param name="caption">Надпись.</param>
		/// <param name="configValues">Дополнительные параметры.</param>
		public void AddCaptionItem(string caption, ConfigValueCollection configValues) {
			CheckAjax();
			ScriptManager.AddScript("{0}.getMenu().addCaptionItem(null,{1},{2});{0}.onContentChanged();",
				Owner.ClientID, Json.Serialize(caption), configValues.ToJson());
		}
		
		/// <summary>
		/// Добавление скрипта в ScriptManager.
		/// Добавляет пункт меню с заголовком
		/// и изображением из именованого набора изображений.
		/// </summary>
		/// <param name="caption">Надпись.</param>
		/// <param name="imageList">Имя набора изображений.</param>
		/// <param name="imageName">Имя изображения.</param>
		public void AddCaptionItem(string caption, string imageList, string imageName) {
			CheckAjax();
			var cfg = new ConfigValueCollection { new ImageConfigValue(imageList,imageName) };
			ScriptManager.AddScript("{0}.getMenu().addCaptionItem(null,{1},{2});{0}.onContentChanged();",
				Owner.ClientID, Json.Serialize(caption), cfg.ToJson());
		}

		/// <summary>
		/// Добавление скрипта в ScriptManager.
		/// Добавляет пункт меню с переключателем.
		/// </summary>
		/// <param name="id">Идентификатор.</param>
		/// <param name="caption">Надпись.</param>
		public void AddCheckItem(string id, string caption) {
			CheckAjax();
			ScriptManager.AddScript("{0}.getMenu().addCheckItem({1},{2});{0}.onContentChanged();",
				Owner.ClientID, Json.Serialize(id), Json.Serialize(caption));
		}
		
		/// <summary>
		/// Добавление скрипта в ScriptManager.
		/// Добавляет пункт меню с переключателем.
		/// </summary>
		/// <param name="caption">Надпись.</param>
		public void AddCheckItem(string caption) {
			CheckAjax();
			ScriptManager.AddScript("{0}.getMenu().addCheckItem(null,{1});{0}.onContentChanged();",
				Owner.ClientID, Json.Serialize(caption));
		}

		/// <summary>
		/// Добавление скрипта в ScriptManager.
		/// Добавляет разделитель в меню.
		/// </summary>
		public void AddSeparator() {
			CheckAjax();
			ScriptManager.AddScript("{0}.getMenu().addSeparator();{0}.onContentChanged();", Owner.ClientID);
		}

		/// <summary>
		/// Удаление пункта меню
		/// </summary>
		/// <param name="index">индекс пункта меню</param>
		public void RemoveByIndex(int index) {
			CheckAjax();
			// The index is written as a raw number and is interpreted by the client menu against
			// its current items, not against this server collection.
			ScriptManager.AddScript("{0}.getMenu().removeByIndex({1});{0}.onContentChanged();",
				Owner.ClientID, index);
		}

		/// <summary>
		/// Удаляет все элементы меню
		/// </summary>
		public void RemoveAll() {
			// Unlike RemoveByIndex this does not require an asynchronous request.
			ScriptManager.AddScript("{0}.getMenu().removeAll();{0}.onContentChanged();", Owner.ClientID);
		}

		/// <summary>
		/// Устанавливает видимость пункта меню
		/// </summary>
		/// <param name="index">Индекс пункта меню</param>
		/// <param name="isVisible">Новое значение видимости</param>
		public void SetVisibleByIndex(int index, bool isVisible) {
			CheckAjax();
			// No onContentChanged call follows a visibility change, unlike the add and remove
			// methods.
			ScriptManager.AddScript("{0}.getMenu().setVisibleByIndex({1},{2});", Owner.ClientID,
				index, Json.Serialize(isVisible));
		}

	}
}
