namespace Norlelia.UI.WebControls
{
	#region Imports

	#if !NETSTANDARD2_0
	
	
	using System;
	using System.Linq;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.ComponentModel.Design;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing.Design;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Profiles;
	using Norlelia.Reports;

	#endif 

	#endregion
	
	#region Class: PageControl

	/// <summary>
	/// Базовый класс для всех веб-контролов, компилируемых из схемы.
	/// </summary>
	[DesignModeProperty(Name = "ID", MetaPropertyName = IdPropertyName, UsageType = DesignModeUsageType.ServerCode)]
	[DesignModeProperty(Name = "UId", MetaPropertyName = "Y2", UsageType = DesignModeUsageType.ServerCode)]
	[DesignModeProperty(Name = "Name", MetaPropertyName = NamePropertyName, IsRequired = true, UsageType = DesignModeUsageType.ServerAndClient,
		Group = "General", Position = 1, AllowEditInherited = false)]
	[DesignModeProperty(Name = "Controls", MetaPropertyName = ChildControlsPropertyName, UsageType = DesignModeUsageType.ServerCode)]
	[DesignModeProperty(Name = "CreatedInSchemaUId", MetaPropertyName = CreatedInSchemaUIdPropertyName, UsageType = DesignModeUsageType.ServerCode)]
	[DesignModeProperty(Name = "ModifiedInSchemaUId", MetaPropertyName = ModifiedInSchemaUIdPropertyName, UsageType = DesignModeUsageType.ServerCode)]
	[DesignModeProperty(Name = "Caption", MetaPropertyName = CaptionPropertyName, UsageType = DesignModeUsageType.ServerCode,
		Editor = "xtype=localizabletextedit", FormatType = DesignModePropertyScriptFormatType.String, ValuesProvider = "LocalizableStringProvider",
			Group = "Appearance", Position = 2, ForeignPackageEditMode = ForeignPackageEditMode.DefaultPositionForSchemaAction)]
	[DesignModeProperty(Name = "CreatedInPackageId", MetaPropertyName = CreatedInPackageIdPropertyName, UsageType = DesignModeUsageType.ServerCode)]
	[DesignModeClass(ResourceManager = "Norlelia.UI.WebControls", UsageType = DesignModeUsageType.ServerCode)]
	[DesignModeGroup(Name = "General", Position = 1)]
	[DesignModeGroup(Name = "Appearance", Position = 2)]
	public partial class PageControl : WebControl, IDesignItem, ICloneable, IMetaDataSerializable, IMetaItem
	{
		#region Constants: MetaPropertyNames

		private const string IdPropertyName = "Y1";
		private const string UidPropertyName = "UId";
		private const string NamePropertyName = "Y3";
		private const string ChildControlsPropertyName = "Y6";
		private const string ControlTypePropertyName = "Y7";
		private const string CreatedInSchemaUIdPropertyName = "Y8";
		private const string ModifiedInSchemaUIdPropertyName = "Y9";
		private const string CaptionPropertyName = "Y10";
		private const string CreatedInPackageIdPropertyName = "Y11";

		#endregion
		
		#region Fields: Private

		private List<string> _ignoreProfileProperties;
		private bool _isSerializedFromMetaData;
		private string _name;
		[DefaultValue("")]
		private LocalizableString _caption;
		private bool _isDesignNameInitialized;
		private string _designName;
		private AppConnection _appConnection;
		private IMetaSchema _parentSchema;
		private bool _isIsInheritedInitialized;
		private bool _isInherited;
		private bool _isIsOverrideInitialized;
		private bool _isOverride;
		private PageSchemaControlEventHandlerCollection _eventHandlers;
		#endregion

		#region Fields: Protected

		/// <summary>
		/// Значение имени объекта по умолчанию - нулевое.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected string _defaultName = string.Empty;
		/// <summary>
		/// Значение заголовка по умолчанию - нулевое.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected LocalizableString _defaultCaption = LocalizableString.Empty;
		#endregion

		#region Constructors

		protected PageControl(PageControl source)
		{
			IsDesignMode = source.IsDesignMode;
			ID = source.ID;
			UId = source.UId;
			_name = source._name;
			CreatedInSchemaUId = source.CreatedInSchemaUId;
			ModifiedInSchemaUId = source.ModifiedInSchemaUId;
			if (source.ParentSchema != null) {
				ParentSchema = source.ParentSchema;
			}

			if (source._caption != null && source._caption.HasValue && (LocalizableString)source._caption.Value != _defaultCaption) {
				Caption = new LocalizableString(source.Caption);
			}
			if (source._ignoreProfileProperties != null) {
				IgnoreProfileProperties.Clear();
				foreach (var property in source.IgnoreProfileProperties) {
					IgnoreProfileProperties.Add(property);
				}
			}
			CloneChildControls(source);
		}
		public PageControl() { }
		#endregion

		#region Properties

		public List<string> IgnoreProfileProperties {
			get {
				return _ignoreProfileProperties ?? (_ignoreProfileProperties = new List<string>());
			}
			set {
				_ignoreProfileProperties = value;
			}
		}
		
		[DefaultValue(true)]
		public virtual bool UseProfile { get; set; } = true;

		public bool IsDesignMode { get; set; }

		/// <summary>
		/// Возвращает или задает флаг, определяющий, что контрол сериализован из метаданных.
		/// </summary>
		public bool IsSerializedFromMetaData {
			get {
				return _isSerializedFromMetaData;
			}
			protected set {
				_isSerializedFromMetaData = value;
			}
		}

		/// <summary>
		/// Имя элемента дизайна.
		/// </summary>
		public string Name {
			get {
				return _name ?? (_name = _defaultName);
			}
			set {
				ID = value;
				_name = value;
			}
		}

		/// <summary>
		/// Заголовок элемента.
		/// </summary>
		public virtual LocalizableString Caption {
			get {
				return _caption ?? (_caption = new LocalizableString());
			}
			set {
				_caption = LocalizableString.Merge(_caption, value);
			}
		}

		/// <summary>
		/// Возвращает уникальный идентификатор компонента, сформированный на основе UId.
		/// </summary>
		/// <remarks>
		/// Необходим для именования компонентов контрола на стороне клиента. Т.к. генерация идентификатора на основе UId,
		/// полученного из информационной базы, чревато коллизиями, этот идентификатор используется только для времени дизайна.
		/// </remarks>
		public string DesignName {
			get {
				if (_isDesignNameInitialized) {
					return _designName;
				}
				_designName = "c" + UId.ToString("N");
				_isDesignNameInitialized = true;
				return _designName;
			}
		}
		
		public AppConnection AppConnection {
			get {
				if (_appConnection == null) {
					_appConnection = ParentSchema == null ? HttpContext.Current.Application["AppConnection"] as AppConnection :
						((PageSchema)ParentSchema).SchemaManagerProvider.AppConnection;
				}
				return _appConnection;
			}
		}

		public Guid UId { get; set; }
		public IMetaSchema ParentSchema {
			get {
				return _parentSchema;
			}
			set {
				_parentSchema = value;
				if (_parentSchema != null) {
					foreach (Control childControl in Controls) {
						var pageControl = childControl as PageControl;
						if (pageControl != null) {
							pageControl.ParentSchema = _parentSchema;
							string controlTypeName = childControl.GetType().Name;
							if (controlTypeName == "VirtualDataSource") {
								continue;
							}
							if (IsDesignMode) {
								InitializeInnerPropertiesParentSchema(pageControl);
							}
						}
					}
				}
			}
		}
		public virtual bool IsContainer => false;

		/// <summary>
		/// Выражение, показывающее, унаследован объект от родительской схемы или нет.
		/// </summary>
		public bool IsInherited {
			get {
				if (_isIsInheritedInitialized) {
					return _isInherited;
				}
				if (ParentSchema == null) {
					return false;
				}
				_isInherited = !CreatedInSchemaUId.Equals(ParentSchema.UId);
				_isIsInheritedInitialized = true;
				return _isInherited;
			}
		}

		public Guid CreatedInSchemaUId { get; set; }

		public Guid ModifiedInSchemaUId { get; set; }
		public IMetaSchema ParentMetaSchema { get; set; }
		public Guid CreatedInPackageId { get; set; }
		
		/// <summary>
		/// Выражение, показывающее, перекрыт объект в дочерней схеме или нет.
		/// </summary>
		public bool IsOverride {
			get {
				if (_isIsOverrideInitialized) {
					return _isOverride;
				}
				if (ParentSchema == null) {
					return false;
				}
				_isOverride = ModifiedInSchemaUId.Equals(ParentSchema.UId) && !ModifiedInSchemaUId.Equals(CreatedInSchemaUId);
				_isIsOverrideInitialized = true;
				return _isOverride;
			}
		}
		public PageSchemaControlEventHandlerCollection EventHandlers {

			get {
				return _eventHandlers ?? (_eventHandlers = new PageSchemaControlEventHandlerCollection(this));
			}
		}

		/// <summary>
		/// Возвращает ссылку на страницу контрола.
		/// </summary>
		public Page AspPage {
			get {
				return (Page)Page;
			}
		}

		/// <summary>
		/// Возвращает или устанавливает флаг, определяющий - был ли создан контрол по запросу ajax.
		/// </summary>
		public bool CreatedByAjax { get; set; }

		/// <summary>
		/// Значение префикса имени.
		/// </summary>
		public string NamePrefix => string.Empty;

		#endregion

		#region Methods: Private

		private IDesignItem FindDesignItem<T>(T value, T emptyValue, Func<IDesignItem, T> getValueFunc) {
			if (value == null || value.Equals(emptyValue)) {
				return null;
			}
			IDesignItem result = FindInnerPropertyItem(value, emptyValue, getValueFunc, true);
			if (result != null) {
				return result;
			}
			foreach (PageControl childControl in Controls) {
				IDesignItem foundDesignItem = childControl.FindDesignItem(value, emptyValue, getValueFunc);
				if (foundDesignItem != null) {
					return foundDesignItem;
				}
			}
			return null;
		}

		private void InitializeInnerPropertiesParentSchema(PageControl control) {
			_isIsInheritedInitialized = false;
			_isIsOverrideInitialized = false;
			if (_parentSchema == null) {
				return;
			}
			PageSchemaControlType schemaControlType = ((PageSchema)_parentSchema).PageSchemaControlTypeManager.
				GetInstanceByName(control.GetType().Name);
			foreach (DesignModePropertyDescriptor propertyDescriptor in schemaControlType.Descriptor.InnerProperties) {
				var innerProperty = propertyDescriptor.PropertyInfo.GetValue(control, null) as IDesignItem;
				if (innerProperty == null) {
					throw new UnsupportedTypeException("IDesignItem");	
				}
				innerProperty.IsDesignMode = control.IsDesignMode;
				innerProperty.ParentSchema = ParentSchema;
			}
		}
		#endregion

		#region Methods: Protected

		protected override void AddedControl(Control control, int index) {
			base.AddedControl(control, index);
			var pageControl = control as PageControl;
			if (pageControl != null && ParentSchema != null && pageControl.IsDesignMode) {
				if (pageControl.CreatedInSchemaUId.IsEmpty()) {
					pageControl.CreatedInSchemaUId = pageControl.ModifiedInSchemaUId = ParentSchema.UId;
				}
				pageControl.ParentSchema = ParentSchema;
				InitializeInnerPropertiesParentSchema(pageControl);
			}
		}

		protected override void RemovedControl(Control control) {
			base.RemovedControl(control);
			if (control is PageControl) {
				(control as PageControl).ParentSchema = null;
			}
		}

		/// <summary>
		/// Применяет значение, полученное из пользовательского профиля.
		/// </summary>
		/// <param name="propertyName">Имя свойства.</param>
		/// <param name="propertyValue">Значение свойства.</param>
		protected virtual void ApplyProfileData(string propertyName, object propertyValue) { }

		protected virtual void ApplyMetaDataValue(DataReader reader) {
			switch (reader.CurrentName) {
				case IdPropertyName:
					ID = reader.GetStringValue();
					return;
				case UidPropertyName:
					UId = reader.GetGuidValue();
					return;
				case NamePropertyName:
					Name = reader.GetStringValue();
					return;
				case CreatedInSchemaUIdPropertyName:
					CreatedInSchemaUId = reader.GetGuidValue();
					return;
				case ModifiedInSchemaUIdPropertyName:
					ModifiedInSchemaUId = reader.GetGuidValue();
					return;
				case CreatedInPackageIdPropertyName:
					CreatedInPackageId = reader.GetGuidValue();
					return;
				case "Child":
				case ChildControlsPropertyName:
					Controls.Clear();
					reader.ReadInto();
					while (reader.ReadNextCollectionItem()) {
						reader.ReadInto();
						if (string.Equals(reader.CurrentName, ControlTypePropertyName) 
							|| string.Equals(reader.CurrentName, "ControlType")) {
							var controlUid = reader.GetGuidValue();
							PageSchemaControlTypeManager controlTypeManager = ((PageSchema)ParentSchema).PageSchemaControlTypeManager;
							var childControl = Activator.CreateInstance(controlTypeManager.GetInstanceByUId(controlUid).WebControlType) as PageControl;
							childControl.ParentSchema = ParentSchema;
							childControl.IsDesignMode = true;
							childControl.ReadMetaData(reader);
							Controls.Add(childControl);
						}
						reader.ReadOut();
					}
					reader.ReadOut();
					break;
			}
		}

		/// <summary>
		///  Метод вызывается после применения всех значений из метаданных.
		/// </summary>
		protected virtual void CompleteApplyingMetaDataValues() { }
		protected virtual void CloneChildControls(PageControl source) {
			foreach (PageControl childControl in source.Controls) {
				Controls.Add((PageControl)childControl.Clone());
			}
		}

		/// <summary>
		/// Инициализирует локализованные значения контрола.
		/// </summary>
		/// <param name="storage">Объект, содержащий ресурсы локализованных значений.</param>
		/// <param name="resourceManagerName">Имя класса менеджера ресурсов.</param>
		/// <param name="resourceGroupName">Должно состоять минимум из 2 элементов:
		///  первый - идентификатор схемы, второй - префикс группы, к которой относятся локализуемые значения.</param>
		/// <param name="resetCachedValue">Сбрасывать ли закешированные значения.</param>
		protected virtual void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName, string resourceGroupName, bool resetCachedValue) {
			Caption.SetResourceInfo(storage, resourceManagerName,
				StringUtilities.ConcatIfNotEmpty(StringUtilities.ConcatIfNotEmpty(resourceGroupName, Name, "."), "Caption", "."), resetCachedValue);
			foreach (PageControl childControl in Controls) {
				childControl.InitializeLocalizableValues(storage, resourceManagerName, resourceGroupName, resetCachedValue);
			}
		}

		#endregion

		#region Methods: Public

		public static void GetMetaPropertyNameMap(Dictionary<string, DesignModePropertyMapItem> metaMap, string inheritanceHierarchy) {
			var propertyMapItem = new DesignModePropertyMapItem {
				Name = "ControlType",
				MetaName = ControlTypePropertyName,
				InheritanceHierarchy = inheritanceHierarchy
			};
			metaMap.Add(propertyMapItem.MetaName, propertyMapItem);
		}

		/// <summary>
		/// Переинициализирует локализованные значения контрола.
		/// </summary>
		/// <param name="storage">Объект, содержащий ресурсы локализованных значений.</param>
		/// <param name="resourceManagerName">Имя класса менеджера ресурсов.</param>
		/// <param name="resourceGroupName">Должно состоять минимум из 2 элементов:
		///  первый - идентификатор схемы, второй - префикс группы, к которой относятся локализуемые значения.</param>
		public virtual void ReInitializeLocalizableValues(IResourceStorage storage, string resourceManagerName, string resourceGroupName) {
			InitializeLocalizableValues(storage, resourceManagerName, resourceGroupName, true);
		}

		/// <summary>
		/// Инициализирует локализованные значения контрола.
		/// </summary>
		/// <param name="storage">Объект, содержащий ресурсы локализованных значений.</param>
		/// <param name="resourceManagerName">Имя класса менеджера ресурсов.</param>
		/// <param name="resourceGroupName">Должно состоять минимум из 2 элементов:
		///  первый - идентификатор схемы, второй - префикс группы, к которой относятся локализуемые значения.</param>
		public virtual void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName, string resourceGroupName) {
			InitializeLocalizableValues(storage, resourceManagerName, resourceGroupName, false);
		}

		public virtual void GetLocalizableValues(ICollection<LocalizableValue> values) {
			values.Add(Caption);
			foreach (PageControl childControl in Controls) {
				childControl.GetLocalizableValues(values);
			}
		}

		public virtual void LoadLocalizableValues() {
			Caption.LoadCultureValues();
			foreach (PageControl childControl in Controls) {
				childControl.LoadLocalizableValues();
			}
		}

		public virtual void WriteMetaData(DataWriter writer) {
			writer.WriteValue(IdPropertyName, ID, string.Empty);
			writer.WriteValue(UidPropertyName, UId, Guid.Empty);
			writer.WriteValue(NamePropertyName, Name, _defaultName);
			writer.WriteValue(CreatedInSchemaUIdPropertyName, CreatedInSchemaUId, Guid.Empty);
			writer.WriteValue(ModifiedInSchemaUIdPropertyName, ModifiedInSchemaUId, Guid.Empty);
			writer.WriteValue(CreatedInPackageIdPropertyName, CreatedInPackageId, Guid.Empty);
			writer.WriteStartCollection(ChildControlsPropertyName);
			foreach (PageControl childControl in Controls) {
				var controlTypeUId = ((PageSchema)ParentSchema).PageSchemaControlTypeManager
					.GetInstanceByName(childControl.GetType().Name).UId;
				writer.WriteStartObject();
				writer.WriteValue(ControlTypePropertyName, controlTypeUId, Guid.Empty);
				childControl.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			writer.WriteFinishCollection();
		}

		public virtual void ReadMetaData(DataReader reader) {
			_isSerializedFromMetaData = true;
			while (!string.IsNullOrEmpty(reader.CurrentName)) {
				ApplyMetaDataValue(reader);
				reader.Read();
			}
			CompleteApplyingMetaDataValues();
		}

		/// <summary>
		/// Применяет значения из данных профиля.
		/// </summary>
		public void ReadProfileData() {
			if (!UseProfile || IsDesignMode) {
				return;
			}
			ProfileDataItem profileDataItem = (Page as Page).ProfileData[ClientID];
			if (profileDataItem != null) {
				foreach (string propertyName in profileDataItem.Values.Keys) {
					if (!IgnoreProfileProperties.Contains(propertyName)) {
						ApplyProfileData(propertyName, profileDataItem.Values[propertyName]);
					}
				}
			}
		}
		#endregion

		#region IDesignItem

		public virtual object Clone() {
			return new PageControl(this);
		}

		/// <summary>
		/// Возвращает страничный контрол по идентификатору.
		/// </summary>
		/// <param name="id">Идентификатор возвращаемого контрола. Если <paramref name="ignorePageControl"/> 
		/// равен false - происходит поиск своего дочернего контрола или контрола, принадлежащего одному 
		/// из дочерних страничных контролов, иначе происходит поиск по всем дочерним DOM контролам.</param>
		/// <param name="ignorePageControl">Признак игнорирования страничных контролов. Если 
		/// <paramref name="ignorePageControl"/> равен true - знак отсутствия контрола в DOM, иначе - поиск 
		/// ручной.</param>
		/// <returns>Рекурсивно найденный страничный контрол.</returns>
		public PageControl FindPageControl(string id, bool ignorePageControl = false) {
			return FindPageControl(id, string.Empty, item => item.ID, ignorePageControl);
		}

		/// <summary>
		/// Возвращает страничный контрол по серверному идентификатору.
		/// </summary>
		/// <param name="clientId">Идентификатор возвращаемого контрола. Если <paramref name="ignorePageControl"/> 
		/// равен false - происходит поиск своего дочернего контрола или контрола, принадлежащего одному 
		/// из дочерних страничных контролов, иначе происходит поиск по всем дочерним DOM контролам.</param>
		/// <returns>Рекурсивно найденный страничный контрол.</returns>
		public PageControl FindPageControlByClientId(string clientId) {
			return FindPageControl(clientId, string.Empty, item => item.ClientID, false);
		}

		/// <summary>
		/// Возвращает страничный контрол по уникальному идентификатору.
		/// </summary>
		/// <param name="uid">Уникальный идентификатор возвращаемого контрола. Если <paramref name="ignorePageControl"/> 
		/// равен false - происходит поиск своего дочернего контрола или контрола, принадлежащего одному 
		/// из дочерних страничных контролов, иначе происходит поиск по всем дочерним DOM контролам.</param>
		/// <returns>Рекурсивно найденный страничный контрол.</returns>
		public PageControl FindPageControlByUId(Guid uid) {
			return FindPageControl(uid, Guid.Empty, item => item.UId, false);
		}

		/// <summary>
		/// Возвращает страничный контрол по имени.
		/// </summary>
		/// <param name="name">Имя возвращаемого контрола. Если <paramref name="ignorePageControl"/> 
		/// равен false - происходит поиск своего дочернего контрола или контрола, принадлежащего одному 
		/// из дочерних страничных контролов, иначе происходит поиск по всем дочерним DOM контролам.</param>
		/// <param name="ignorePageControl">Признак игнорирования страничных контролов. Если 
		/// <paramref name="ignorePageControl"/> равен true - знак отсутствия контрола в DOM, иначе - поиск ручной.</param>
		/// <returns>Рекурсивно найденный страничный контрол.</returns>
		public PageControl FindPageControlByName(string name, bool ignorePageControl = false) {
			return FindPageControl(name, string.Empty, item => item.Name, ignorePageControl);
		}

		public IDesignItem FindDesignItem(string id) {
			return FindDesignItem(id, string.Empty, item => item.ID);
		}

		public IDesignItem FindDesignItemByName(string name) {
			return FindDesignItem(name, string.Empty, item => item.Name);
		}

		public IDesignItem FindDesignItemByUId(Guid value) {
			return FindDesignItem(value, Guid.Empty, item => item.UId);
		}

		public IDesignItem FindParentDesignItemByUId(Guid value) {
			return FindParentDesignItem(value, Guid.Empty, item => item.UId);
		}

		public IDesignItem FindInnerPropertyItem(string id) {
			return FindInnerPropertyItem(id, string.Empty, item => item.ID, false);
		}


		/// <summary>
		/// Выполняет разметку добавления контрола, дочернего страничному. Применяет различные параметры,
		/// свойственные потомкам страниченого контрола. 
		/// </summary>
		/// <param name="pageControl">Контрол, определяющий параметры.</param>
		public virtual void AddItem(PageControl pageControl) { }

		/// <summary>
		/// Выполняет разметку вставки контрола, дочернего страничному.
		/// </summary>
		/// <param name="index">Индекс, по которому осуществляется вставка.</param>
		/// <param name="pageControl">Вставляемый контрол.</param>
		public virtual void InsertItem(int index, PageControl pageControl) {
			if (!Controls.Contains(pageControl)) {
				Controls.AddAt(index, pageControl);
			}
		}

		/// <summary>
		/// Выполняет разметку удаления контрола, дочернего страничному. Применяет различные параметры,
		/// свойственные потомкам страниченого контрола.
		/// </summary>
		/// <param name="pageControl">Контрол, определяющий параметры.</param>
		public virtual void RemoveItem(PageControl pageControl) { }

		public virtual void MoveItem(int index, PageControl pageControl) {
			int currentIndex = pageControl.Parent.Controls.IndexOf(pageControl);
			if (pageControl.Parent == this) {
				if (currentIndex == index) {
					return;
				}
				RemoveItem(pageControl);
				Controls.Remove(pageControl);
			} else {
				((PageControl)pageControl.Parent).RemoveItem(pageControl);
				pageControl.Parent.Controls.Remove(pageControl);
			}
			InsertItem(index, pageControl);
		}

		
		public object GetPropertyValue(string propertyName) {
			object sourceObject = this;
			if (string.IsNullOrEmpty(propertyName)) {
				throw new ArgumentNullOrEmptyException("propertyName");
			}

			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(sourceObject);
			if (properties == null) {
				throw new InvalidObjectStateException(string.Format(
					new LocalizableString("Norlelia.Common", "ReflectionUtilities.Exception.Property.IsWriteOnly"),
					sourceObject.GetType().Name, propertyName));
			}
			PropertyDescriptor property = properties[propertyName];
			if (property == null) {
				throw new InvalidObjectStateException(string.Format(
					new LocalizableString("Norlelia.Common", "ReflectionUtilities.Exception.Property.NotExists"),
					sourceObject.GetType().Name, propertyName));
			}
			return property.GetValue(sourceObject);
		}

		
		public void HandleNameChanging(string oldName) {
		}

		public void GetMetaItems(ICollection<IMetaItem> metaItems) {
			metaItems.Add(this);
			foreach (PageControl childControl in Controls) {
				childControl.GetMetaItems(metaItems);
			}
		}
		#endregion
	}

	#endregion
}
