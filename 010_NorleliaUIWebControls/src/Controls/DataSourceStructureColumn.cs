namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using System.Collections.ObjectModel;
	using System.Diagnostics;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.UI.WebControls;
	using Norlelia.Core.Configuration;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// Состояние конфигурации одноименного свойства: Управляемая.
	/// </summary>
	[DesignModeProperty(Name = "ID", UsageType = DesignModeUsageType.Server, MetaPropertyName = "CP1")]
	/// <summary>
	/// Состояние конфигурации одноименного свойства: По умолчанию.
	/// </summary>
	[DesignModeProperty(Name = "IsAlwaysSelect", Group = "Behaviour", Position = 8,
		 UsageType = DesignModeUsageType.Default, MetaPropertyName = "CP11")]
	/// <summary>
	/// Состояние конфигурации одноименного свойства: По умолчанию.
	/// </summary>
	[DesignModeProperty(Name = "OrderDirection", Group = "Behaviour", Position = 4, UsageType = DesignModeUsageType.Default,
		 MetaPropertyName = "CP20")]
	[DebuggerDisplay("Order = {OrderDirection}[{OrderPosition}]; Name = {Name}; DataValueType = {DataValueType.Name}; IsVisible = {IsVisible}; " +
		"IsAlwaysSelect = {IsAlwaysSelect}; AggregationType = {AggregationType};")]
	/// <summary>
	/// Состояние конфигурации одноименного свойства: По умолчанию.
	/// </summary>
	[DesignModeProperty(Name = "IsHideable", Group = "Behaviour", Position = 2, UsageType = DesignModeUsageType.Default,
		 MetaPropertyName = "CP15")]
	/// <summary>
	/// Конкретизирует внешний вид/поведение в дизайнере страниц.
	/// </summary>
	[PageDesigner(typeof(DataSourceStructureColumnDesigner))]
	/// <summary>
	/// Имя ресурса, откуда подтягивать свойства. Для объектов с UsageType - Client, Default или Server.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.UI.WebControls", UsageType = DesignModeUsageType.Server)]
	/// <summary>
	/// Общие свойства.
	/// </summary>
	[DesignModeGroup(Name = "General", Position = 1)]
	/// <summary>
	/// Внешний вид.
	/// </summary>
	[DesignModeGroup(Name = "Appearance", Position = 2)]
	/// <summary>
	/// Размещение.
	/// </summary>
	[DesignModeGroup(Name = "Layout", Position = 3)]
	/// <summary>
	/// Данные.
	/// </summary>
	[DesignModeGroup(Name = "Data", Position = 4)]
	/// <summary>
	/// Поведение.
	/// </summary>
	[DesignModeGroup(Name = "Behaviour", Position = 5)]
	/// <summary>
	/// Состояние конфигурации одноименного свойства: По умолчанию, Обязательное.
	/// </summary>
	[DesignModeProperty(Name = "Name", IsRequired = true, MetaPropertyName = "CP3")]
	/// <summary>
	/// Состояние конфигурации одноименного свойства: По умолчанию.
	/// </summary>
	[DesignModeProperty(Name = "Caption", MetaPropertyName = "CP4",
		 ValuesProvider = "LocalizableStringProvider", Editor = "xtype=localizabletextedit",
		 Group = "Appearance", ForeignPackageEditMode = ForeignPackageEditMode.Merged)]
	/// <summary>
	/// Состояние конфигурации одноименного свойства: По умолчанию.
	/// </summary>
	[DesignModeProperty(Name = "IsVisible", Group = "Behaviour", Position = 1, MetaPropertyName = "CP10")]
	/// <summary>
	/// Состояние конфигурации одноименного свойства: По умолчанию.
	/// </summary>
	[DesignModeProperty(Name = "MenuDisabled", Group = "Behaviour", Position = 7, UsageType = DesignModeUsageType.Default,
		 MetaPropertyName = "CP16")]
	/// <summary>
	/// Состояние конфигурации одноименного свойства: По умолчанию.
	/// </summary>
	[DesignModeProperty(Name = "IsResizable", Group = "Behaviour", Position = 6, UsageType = DesignModeUsageType.Default,
		 MetaPropertyName = "CP17")]
	/// <summary>
	/// Состояние конфигурации одноименного свойства: По умолчанию.
	/// </summary>
	[DesignModeProperty(Name = "IsSortable", Group = "Behaviour", Position = 3, UsageType = DesignModeUsageType.Default,
		 MetaPropertyName = "CP18")]
	/// <summary>
	/// Состояние конфигурации одноименного свойства: По умолчанию.
	/// </summary>
	[DesignModeProperty(Name = "Width", Group = "Layout", MetaPropertyName = "CP19")]
	/// <summary>
	/// Состояние конфигурации одноименного свойства: По умолчанию.
	/// </summary>
	[DesignModeProperty(Name = "OrderPosition", Group = "Behaviour", Position = 5, UsageType = DesignModeUsageType.Default,
		 MetaPropertyName = "CP21")]
	/// <summary>
	/// Состояние конфигурации одноименного свойства: Управляемая.
	/// </summary>
	[DesignModeProperty(Name = "UId", UsageType = DesignModeUsageType.Server, MetaPropertyName = "CP2")]
	/// <summary>
	/// Состояние конфигурации одноименного свойства: Управляемая.
	/// </summary>
	[DesignModeProperty(Name = "CreatedInSchemaUId", UsageType = DesignModeUsageType.Server, MetaPropertyName = "CP5")]
	/// <summary>
	/// Состояние конфигурации одноименного свойства: Управляемая.
	/// </summary>
	[DesignModeProperty(Name = "ModifiedInSchemaUId", UsageType = DesignModeUsageType.Server, MetaPropertyName = "CP6")]
	/// <summary>
	/// Состояние конфигурации одноименного свойства: Управляемая.
	/// </summary>
	[DesignModeProperty(Name = "Path", UsageType = DesignModeUsageType.Server, MetaPropertyName = "CP25")]
	/// <summary>
	/// Состояние конфигурации одноименного свойства: Управляемая.
	/// </summary>
	[DesignModeProperty(Name = "MetaPath", UsageType = DesignModeUsageType.Server, MetaPropertyName = "CP27")]
	/// <summary>
	/// Состояние конфигурации одноименного свойства: Управляемая.
	/// </summary>
	[DesignModeProperty(Name = "Required", UsageType = DesignModeUsageType.Server, MetaPropertyName = "CP28")]
	public class DataSourceStructureColumn: DataSourceStructureDesignItem, ICloneable
	{
		#region Constants : Private

		/// <summary>
		/// Свойство спрятать колонку в контекстном меню: значение по умолчанию: true
		/// </summary>
		private const bool IsHideableDefValue = true;

		/// <summary>
		/// Свойство видимость: значение по умолчанию: true
		/// </summary>
		private const bool IsVisibleDefValue = true;

		/// <summary>
		/// Свойство получения данных с БД: значение по умолчанию: false
		/// </summary>
		private const bool IsAlwaysSelecteDefValue = false;

		/// <summary>
		/// Свойство возможности изменять ширину: значение по умолчанию: true
		/// </summary>
		private const bool IsResizableDefValue = true;

		/// <summary>
		/// Свойство использования контекстного меню: значение по умолчанию: false
		/// </summary>
		private const bool MenuDisabledDefValue = false;

		/// <summary>
		/// Свойство возможности сортировать: значение по умолчанию: true
		/// </summary>
		private const bool IsSortableDefValue = true;

		/// <summary>
		/// Свойство типа сортировки: значение по умолчанию: None
		/// </summary>
		private const OrderDirection OrderDirectionDefValue = OrderDirection.None;

		/// <summary>
		/// Свойство позиции сортировки: значение по умолчанию: 0
		/// </summary>
		private const int OrderPositionDefValue = 0;

		/// <summary>
		/// Свойство ширины колонки: значение по умолчанию: 100
		/// </summary>
		private const int WidthDefValue = 100;

		/// <summary>
		/// Свойство, определяющее не пустое значение в колонке: значение по умолчанию: false
		/// </summary>
		private const bool RequiredDefValue = false;

		#endregion

		#region Fields : Private

		/// <summary>
		/// Менеджер типов данных.
		/// </summary>
		private DataValueTypeManager _dataValueTypeManager;

		/// <summary>
		/// Тип данных.
		/// </summary>
		private DataValueType _dataValueType;
		
		/// <summary>
		/// Контролирует определение значения свойства DataValueType
		/// </summary>
		private bool _isDataValueTypeInitialized;

		/// <summary>
		/// Заголовок колонки.
		/// </summary>	
		private LocalizableString _caption;

		/// <summary>
		/// Список колонок, используемых для отображения ссылочных колонок.
		/// </summary>
		private Dictionary<Guid, string> _referenceSchemaList;

		/// <summary>
		/// Блокировка для потокобезопасного доступа к <see cref="ReferenceSchemaList"/>.
		/// </summary>
		private readonly object _referenceSchemaListLocker = new object();

		#endregion

		#region Fields : Protected

		/// <summary>
		/// Имя менеджера.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected string _defaultManagerName = "EntitySchemaManager";

		#endregion

		#region Events private

		/// <summary>
		/// Событие валидации колонки.
		/// </summary>
		private static readonly object _eventValidating = new object();

		#endregion

		#region Constructors : Protected

		/// <summary>
		/// Копируюший конструктор.
		/// </summary>
		/// <param name="source">Колонка, свойства которой необходимо скопировать.</param>
		protected DataSourceStructureColumn(DataSourceStructureColumn source) : base(source) {
			ID = source.ID;
			// DataValueType is copied before Name, so the Name setter sees the copied type when
			// deciding lookup handling. ValueColumnName and DisplayColumnName are copied again
			// afterwards.
			DataValueType = source.DataValueType;
			Name = source.Name;
			Path = source.Path;
			MetaPath = source.MetaPath;
			MetaPathCaption = source.MetaPathCaption;
			UseCustomCaption = source.UseCustomCaption;
			// The source field is read directly instead of through the Caption getter, so the
			// getter's lazy initialisation is not triggered on the source.
			var caption = source._caption;
			// The copy gets its own LocalizableString built from the source caption. ViewState
			// receives that same copy.
			_caption = new LocalizableString(caption);
			ViewState["Caption"] = _caption;
			CreatedInSchemaUId = source.CreatedInSchemaUId;
			ModifiedInSchemaUId = source.ModifiedInSchemaUId;
			ParentSchema = source.ParentSchema;
			if (source.SchemaColumn != null) {
				// The schema column is copied rather than shared, and a missing one stays null.
				SchemaColumn = new EntitySchemaColumn(source.SchemaColumn);
			}
			ValueColumnName = source.ValueColumnName;
			DisplayColumnName = source.DisplayColumnName;
			ReferenceSchemaName = source.ReferenceSchemaName;
			ReferenceValueListSchemaName = source.ReferenceValueListSchemaName;
			ReferenceSchemaUId = source.ReferenceSchemaUId;
			ReferenceValueListSchemaUId = source.ReferenceValueListSchemaUId;
			ReferenceEnumType = source.ReferenceEnumType;
			IsVisible = source.IsVisible;
			IsHideable = source.IsHideable;
			IsAlwaysSelect = source.IsAlwaysSelect;
			ReferenceSchemaPrimaryColumnName = source.ReferenceSchemaPrimaryColumnName;
			ReferenceSchemaPrimaryDisplayColumnName = source.ReferenceSchemaPrimaryDisplayColumnName;
			ReferenceSchemaPrimaryImageColumnName = source.ReferenceSchemaPrimaryImageColumnName;
			MenuDisabled = source.MenuDisabled;
			IsResizable = source.IsResizable;
			IsSortable = source.IsSortable;
			Width = source.Width;
			OrderDirection = source.OrderDirection;
			OrderPosition = source.OrderPosition;
			Required = source.Required;
			// Reference entries are added into this column's own dictionary. A duplicate key would
			// make Add throw.
			foreach (var pair in source.ReferenceSchemaList) {
				ReferenceSchemaList.Add(pair.Key, pair.Value);
			}
			SourceSchemaUIdColumnValueName = source.SourceSchemaUIdColumnValueName;
		}

		#endregion

		#region Constructors : Public

		/// <summary>
		/// Базовый конструктор.
		/// </summary>
		public DataSourceStructureColumn() {
			// Формат идентификатора должен начинаться с буквы
			UId = Guid.NewGuid();
			// The "c" prefix makes the ID start with a letter. The "N" format gives 32 hex digits
			// without dashes, so the ID is 33 characters long.
			ID = "c" + UId.ToString("N");
		}

		#endregion

		#region Properties : Internal - For binder only

		/// <summary>
		/// переопределен ли атрибут Name для текущего объекта.
		/// </summary>
		internal bool UseCustomName {
			get;
			private set;
		}

		#endregion

		#region Properties : Internal

		/// <summary>
		/// переопределен ли атрибут Caption для текущего объекта.
		/// </summary>
		internal bool UseCustomCaption {
			get;
			private set;
		}

		/// <summary>
		/// переопределен ли атрибут Visible для текущего объекта.
		/// </summary>
		internal bool UseCustomIsVisible {
			get;
			private set;
		}

		/// <summary>
		/// переопределен ли атрибут Hideable для текущего объекта.
		/// </summary>
		internal bool UseCustomIsHideable {
			get;
			private set;
		}

		/// <summary>
		/// переопределен ли атрибут AlwaysSelect для текущего объекта.
		/// </summary>
		internal bool UseCustomIsAlwaysSelect {
			get;
			private set;
		}

		/// <summary>
		/// переопределен ли атрибут MenuDisabled для текущего объекта.
		/// </summary>
		internal bool UseCustomMenuDisabled {
			get;
			private set;
		}

		/// <summary>
		/// переопределен ли атрибут Resizable для текущего объекта.
		/// </summary>
		internal bool UseCustomIsResizable {
			get;
			private set;
		}

		/// <summary>
		/// переопределен ли атрибут Sortable для текущего объекта.
		/// </summary>
		internal bool UseCustomIsSortable {
			get;
			private set;
		}

		/// <summary>
		/// переопределен ли атрибут Width для текущего объекта.
		/// </summary>
		internal bool UseCustomWidth {
			get;
			private set;
		}

		/// <summary>
		/// переопределен ли атрибут OrderDirection для текущего объекта.
		/// </summary>
		internal bool UseCustomOrderDirection {
			get;
			private set;
		}

		/// <summary>
		/// переопределен ли атрибут OrderPosition для текущего объекта.
		/// </summary>
		internal bool UseCustomOrderPosition {
			get;
			private set;
		}

		/// <summary>
		/// переопределен ли атрибут Required для текущего объекта.
		/// </summary>
		internal bool UseCustomRequired {
			get;
			private set;
		}

		/// <summary>
		/// Имя менеджера схем сущностей.
		/// </summary>
		internal string EntitySchemaManagerName {
			get {
				var entitySchemaManagerName = ViewState["EntitySchemaManagerName"];
				// Without a stored name, the manager name falls back to the protected default.
				return ((entitySchemaManagerName == null) ? _defaultManagerName : (string)entitySchemaManagerName);
			}
			set {
				ViewState["EntitySchemaManagerName"] = value;
			}
		}

		/// <summary>
		/// Имя менеджера справочных схем.
		/// </summary>
		internal string ValueListSchemaManagerName {
			get {
				var valueListSchemaManagerName = ViewState["ValueListSchemaManagerName"];
				return ((valueListSchemaManagerName == null) ? "ValueListSchemaManager" : (string)valueListSchemaManagerName);
			}
			set {
				ViewState["ValueListSchemaManagerName"] = value;
			}
		}

		/// <summary>
		/// Схема колонки.
		/// </summary>
		internal EntitySchemaColumn SchemaColumn {
			get;
			set;
		}

		#endregion

		#region Properties : Public

		public override string Name
		{
			get {
				return (string)ViewState["Name"] ?? string.Empty;
			}
			set {
				ViewState["Name"] = value;
				// A lookup column keeps separate value and display column names, so they are not
				// overwritten from Name.
				if (!IsLookup) {
					ValueColumnName = value;
					DisplayColumnName = value;
				}
			}
		}

		public override LocalizableString Caption
		{
			get {
				// The cached field is filled lazily from ViewState. A new empty caption is created
				// and stored only when ViewState has none, so the getter never returns null.
				_caption = _caption ?? (LocalizableString)ViewState["Caption"];
				if (ViewState["Caption"] == null) {
					ViewState["Caption"] = _caption ?? (_caption = new LocalizableString());
				}
				return _caption;
			}
			set {
				// The incoming value is merged into the existing caption rather than replacing it.
				// Any assignment marks the caption as custom, even when it is the same text.
				_caption = LocalizableString.Merge(_caption, value);
				ViewState["Caption"] = _caption;
				UseCustomCaption = true;
			}
		}

		public override bool IsVisibleControl {
			get {
				return false;
			}
		}

		/// <summary>
		/// Список банд от которых зависит лейбл.
		/// </summary>
		public override Collection<string> CaptionDependences {
			get {
				return _captionDependences;
			}
		}

		public bool EnableServerValidation
		{
			get; set;
		}

		public EntitySchemaColumnRightLevel ColumnRightLevel
		{
			get {
				var po = ViewState["ColumnRightLevel"];
				// Without a stored value, the column is treated as editable.
				return po == null ? EntitySchemaColumnRightLevel.CanEdit : (EntitySchemaColumnRightLevel)po;
			}
			internal set {
				ViewState["ColumnRightLevel"] = value;
			}
		}

		public string Path
		{
			get {
				var path = (string)ViewState["Path"];
				// Path is resolved from MetaPath only when it is empty and the owner is set. The
				// result is cached in ViewState, so later reads skip the schema lookup.
				if (string.IsNullOrEmpty(path) && Owner != null && !string.IsNullOrEmpty(MetaPath)) {
					// A direct cast, so an owner that is not a DataSource throws
					// InvalidCastException here.
					var dataSource = (DataSource)Owner;
					if (dataSource.Schema != null) {
						ViewState["Path"] = path = dataSource.Schema.FindSchemaColumnPathByMetaPath(MetaPath);
					}
					return path;
				}
				return path;
			}
			set {
				ViewState["Path"] = value;
			}
		}

		public string MetaPath
		{
			get {
				return (string)ViewState["MetaPath"] ?? string.Empty;
			}
			set {
				ViewState["MetaPath"] = value;
				// Clearing Path forces the Path getter to resolve it again from the new MetaPath.
				ViewState["Path"] = null;
			}
		}

		public string MetaPathCaption
		{
			get {
				return (string)ViewState["MetaPathCaption"] ?? string.Empty;
			}
			set {
				ViewState["MetaPathCaption"] = value;
			}
		}

		/// <summary>
		/// Свойство использования контекстного меню.
		/// </summary>
		public bool MenuDisabled
		{
			get {
				var po = ViewState["MenuDisabled"];
				if (po == null) {
					return MenuDisabledDefValue;
				}
				return (bool)po;
			}
			set {
				var inheredValue = ViewState["MenuDisabled"];

				ViewState["MenuDisabled"] = value;
				// MenuDisabled defaults to false, so outside inheritance the flag equals the value
				// itself. When inherited, a null stored value never equals a bool, so the first
				// assignment always counts as an override.
				UseCustomMenuDisabled = IsInherited ? !value.Equals(inheredValue) : value;
			}
		}

		/// <summary>
		/// Свойство видимость.
		/// </summary>
		public bool IsVisible
		{
			get {
				var po = ViewState["IsVisible"];
				if (po == null) {
					return IsVisibleDefValue;
				}
				return (bool)po;
			}
			set {
				var inheredValue = ViewState["IsVisible"];

				ViewState["IsVisible"] = value;
				// Outside inheritance, the override flag is set only when the value differs from
				// the default of true. Inside inheritance it is set when the value differs from
				// the one already in ViewState, including the case where nothing was stored yet.
				UseCustomIsVisible = IsInherited ? !value.Equals(inheredValue) : !value;
			}
		}

		/// <summary>
		/// Свойство спрятать колонку в контекстном меню.
		/// </summary>
		public bool IsHideable
		{
			get {
				var po = ViewState["IsHideable"];
				if (po == null) {
					return IsHideableDefValue;
				}
				return (bool)po;
			}
			set {
				var inheredValue = ViewState["IsHideable"];

				ViewState["IsHideable"] = value;
				UseCustomIsHideable = IsInherited ? !value.Equals(inheredValue) : !value;
			}
		}

		/// <summary>
		/// Свойство возможности изменять ширину.
		/// </summary>
		public bool IsResizable
		{
			get {
				var po = ViewState["IsResizable"];
				if (po == null) {
					return IsResizableDefValue;
				}
				return (bool)po;
			}
			set {
				var inheredValue = ViewState["IsResizable"];

				ViewState["IsResizable"] = value;
				UseCustomIsResizable = IsInherited ? !value.Equals(inheredValue) : !value;
			}
		}

		/// <summary>
		/// Свойство возможности сортировать.
		/// </summary>
		public bool IsSortable
		{
			get {
				var po = ViewState["IsSortable"];
				if (po == null) {
					return IsSortableDefValue;
				}
				return (bool)po;
			}
			set {
				var inheredValue = ViewState["IsSortable"];

				ViewState["IsSortable"] = value;
				UseCustomIsSortable = IsInherited ? !value.Equals(inheredValue) : !value;
			}
		}

		/// <summary>
		/// Свойство ширины колонки.
		/// </summary>
		public int Width
		{
			get {
				var po = ViewState["Width"];
				if (po == null) {
					return WidthDefValue;
				}
				return (int)po;
			}
			set {
				var inheredValue = ViewState["Width"];

				ViewState["Width"] = value;
				// Outside inheritance, only a width other than 100 counts as an override.
				UseCustomWidth = IsInherited ? !value.Equals(inheredValue) : !(value == WidthDefValue);
			}
		}

		/// <summary>
		/// Тип группирующей функции для колонки.
		/// </summary>
		public AggregationType AggregationType {
			get {
				var po = ViewState["AggregationType"];
				if (po == null) {
					return AggregationType.None;
				}
				return (AggregationType)po;
			}
			set {
				ViewState["AggregationType"] = value;
			}
		}

		/// <summary>
		/// Тип группирующей колонки.
		/// </summary>
		public AggregationType SummaryAggregationType {
			get {
				var po = ViewState["SummaryAggregationType"];
				if (po == null) {
					return AggregationType.None;
				}
				return (AggregationType)po;
			}
			set {
				ViewState["SummaryAggregationType"] = value;
			}
		}

		/// <summary>
		/// Параметры суб-фильтра.
		/// </summary>
		public string SubFilters {
			get {
				return (string)ViewState["SubFilters"] ?? string.Empty;
			}
			set {
				ViewState["SubFilters"] = value;
			}
		}

		/// <summary>
		/// Колонка оъявлена как Lookup.
		/// </summary>
		public bool IsLookup {
			get {
				// Without a data type, the column is never a lookup.
				return (DataValueType != null) && DataValueType.IsLookup;
			}
		}

		/// <summary>
		/// Свойство получения данных с БД.
		/// </summary>
		public bool IsAlwaysSelect
		{
			get {
				var po = ViewState["IsAlwaysSelect"];
				if (po == null) {
					return IsAlwaysSelecteDefValue;
				}
				return (bool)po;
			}
			set {
				var inheredValue = ViewState["IsAlwaysSelect"];

				ViewState["IsAlwaysSelect"] = value;
				// IsAlwaysSelect defaults to false, so outside inheritance true marks an override.
				UseCustomIsAlwaysSelect = IsInherited ? !value.Equals(inheredValue) : value;
			}
		}

		/// <summary>
		/// Свойство типа сортировки.
		/// </summary>
		public OrderDirection OrderDirection
		{
			get {
				var po = ViewState["OrderDirection"];
				return po == null ? OrderDirectionDefValue : (OrderDirection)po;
			}
			set {
				var inheredValue = ViewState["OrderDirection"];

				ViewState["OrderDirection"] = value;
				// Outside inheritance, any direction other than None counts as an override.
				UseCustomOrderDirection = IsInherited ? !value.Equals(inheredValue) : (value != OrderDirectionDefValue);
			}
		}

		/// <summary>
		/// Свойство позиции сортировки.
		/// </summary>
		public int OrderPosition
		{
			get {
				var po = ViewState["OrderPosition"];
				if (po == null) {
					return OrderPositionDefValue;
				}
				return (int)po;
			}
			set {
				var inheredValue = ViewState["OrderPosition"];

				ViewState["OrderPosition"] = value;
				// Outside inheritance, any position other than 0 counts as an override.
				UseCustomOrderPosition = IsInherited ? !value.Equals(inheredValue) : !(value == OrderPositionDefValue);
			}
		}

		/// <summary>
		/// Возвращает значение, указывающее является ли колонка агрегированной.
		/// </summary>
		public bool IsAggregated {
			get {
				return AggregationType != AggregationType.None;
			}
		}

		/// <summary>
		/// Имя колонки значения.
		/// </summary>
		public string ValueColumnName
		{
			get {
				return (string)ViewState["ValueColumnName"] ?? string.Empty;
			}
			set {
				ViewState["ValueColumnName"] = value;
			}
		}

		/// <summary>
		/// Имя колонки отображения.
		/// </summary>
		public string DisplayColumnName
		{
			get {
				return (string)ViewState["DisplayColumnName"] ?? string.Empty;
			}
			set {
				ViewState["DisplayColumnName"] = value;
			}
		}

		/// <summary>
		/// Название схемы связанный сущности.
		/// </summary>
		public string ReferenceSchemaName
		{
			get {
				return (string)ViewState["ReferenceSchemaName"] ?? string.Empty;
			}
			set {
				ViewState["ReferenceSchemaName"] = value;
			}
		}

		/// <summary>
		/// Идентификтор схемы связанный сущности.
		/// </summary>
		public Guid ReferenceSchemaUId
		{
			get {
				var po = ViewState["ReferenceSchemaUId"];
				if (po == null) {
					return Guid.Empty;
				}
				return (Guid)po;
			}
			set {
				ViewState["ReferenceSchemaUId"] = value;
			}
		}

		/// <summary>
		/// Название схемы справочника.
		/// </summary>
		public string ReferenceValueListSchemaName
		{
			get {
				return (string)ViewState["ReferenceValueListSchemaName"] ?? string.Empty;
			}
			set {
				ViewState["ReferenceValueListSchemaName"] = value;
			}
		}

		/// <summary>
		/// Идентификтор схемы справочника.
		/// </summary>
		public Guid ReferenceValueListSchemaUId
		{
			get {
				var po = ViewState["ReferenceValueListSchemaUId"];
				if (po == null) {
					return Guid.Empty;
				}
				return (Guid)po;
			}
			set {
				ViewState["ReferenceValueListSchemaUId"] = value;
			}
		}

		/// <summary>
		/// Название первичной колонки связанный сущности.
		/// </summary>
		public string ReferenceSchemaPrimaryColumnName
		{
			get {
				return (string)ViewState["ReferenceSchemaPrimaryColumnName"] ?? string.Empty;
			}
			set {
				ViewState["ReferenceSchemaPrimaryColumnName"] = value;
			}
		}

		/// <summary>
		/// Название колонки ссылочной сущности, используемой для отображения данных в колонке на странице.
		/// </summary>
		public string ReferenceSchemaPrimaryDisplayColumnName
		{
			get {
				return (string)ViewState["ReferenceSchemaPrimaryDisplayColumnName"] ?? string.Empty;
			}
			set {
				ViewState["ReferenceSchemaPrimaryDisplayColumnName"] = value;
			}
		}

		public string ReferenceSchemaPrimaryImageColumnName
		{
			get {
				return (string)ViewState["ReferenceSchemaPrimaryImageColumnName"] ?? string.Empty;
			}
			set {
				ViewState["ReferenceSchemaPrimaryImageColumnName"] = value;
			}
		}

		/// <summary>
		/// Тип перечисляемой БД колонки.
		/// </summary>
		public Type ReferenceEnumType
		{
			get {
				var po = ViewState["ReferenceEnumType"];
				if (po == null) {
					return null;
				}
				return (Type)po;
			}
			set {
				ViewState["ReferenceEnumType"] = value;
			}
		}

		/// <summary>
		/// Cписок колонок, используемых для отображения ссылочных колонок.
		/// </summary>
		public Dictionary<Guid, string> ReferenceSchemaList
		{
			get {
				// The first null check runs without the lock, so repeated reads avoid locking.
				// Inside the lock the dictionary is created or taken from ViewState, so the field
				// and ViewState share one instance.
				if (_referenceSchemaList != null) {
					return _referenceSchemaList;
				}
				lock (_referenceSchemaListLocker) {
					if (ViewState["ReferenceSchemaList"] == null) {
						_referenceSchemaList = new Dictionary<Guid, string>();
						ViewState["ReferenceSchemaList"] = _referenceSchemaList;
					} else {
						_referenceSchemaList = (Dictionary<Guid, string>)ViewState["ReferenceSchemaList"];
					}
				}
				return _referenceSchemaList;
			}
		}

		/// <summary>
		/// Значения UId колонки. 
		/// </summary>
		public string SourceSchemaUIdColumnValueName
		{
			get {
				return (string)ViewState["SourceSchemaUIdColumnValueName"] ?? string.Empty;
			}
			set {
				ViewState["SourceSchemaUIdColumnValueName"] = value;
			}
		}

		/// <summary>
		/// Тип данных.
		/// </summary>
		public DataValueType DataValueType
		{
			get {
				// Once a type has been resolved or assigned, the cached value is returned. If
				// ViewState holds no type UId, the flag stays false and resolution is retried on
				// each read.
				if (_isDataValueTypeInitialized) {
					return _dataValueType;
				}
				var typeUId = (string)ViewState["DataValueType"];
				if (!string.IsNullOrEmpty(typeUId)) {
					var guid = new Guid(typeUId);
					if (_dataValueTypeManager == null) {
						// The type manager is fetched once per instance and reused for later
						// resolutions.
						_dataValueTypeManager = (DataValueTypeManager)AppConnection.AppManagerProvider.GetManager("DataValueTypeManager");
					}
					_dataValueType = _dataValueTypeManager.GetInstanceByUId(guid);
					_isDataValueTypeInitialized = true;
				}
				return _dataValueType;
			}
			set {
				// Only the type UId string goes into ViewState, and the getter rebuilds the
				// instance from it.
				ViewState["DataValueType"] = value != null ? value.UId.ToString() : null;
				_dataValueType = value;
				_isDataValueTypeInitialized = true;
			}
		}

		/// <summary>
		/// Вид колонки типа дата/время.
		/// </summary>
		public string DateTimeValueTypeKind
		{
			get {
				var dateTimeType = DataValueType as DateTimeDataValueType;
				return (dateTimeType == null) ? string.Empty : dateTimeType.Kind.ToString();
			}
		}

		/// <summary>
		/// Свойство, определяющее не пустое значение в колонке.
		/// </summary>
		public bool Required
		{
			get
			{
				var po = ViewState["Required"];
				if(po == null)
				{
					return RequiredDefValue;
				}
				return (bool)po;
			}
			set
			{
				var inheredValue = ViewState["Required"];

				ViewState["Required"] = value;
				// Required defaults to false, so outside inheritance true marks an override.
				// ApplyProperties recomputes Required from the schema only while this flag is
				// false.
				UseCustomRequired = IsInherited ? !value.Equals(inheredValue) : value;
			}
		}

		/// <summary>
		/// Уникальный идентификатор колонки схемы.
		/// </summary>
		public Guid SchemaColumnUId {
			get {
				// Without a schema column, Guid.Empty is returned.
				return ((SchemaColumn == null) ? Guid.Empty : SchemaColumn.UId);
			}
		}

		#endregion

		#region Events: Public

		public event Predicate<object> Validating
		{
			add {
				Events.AddHandler(_eventValidating, value);
			}
			remove {
				Events.RemoveHandler(_eventValidating, value);
			}
		}

		#endregion

		#region Metods : Private

		/// <summary>
		/// Устанавливает для переданного <paramref name="caption"/> значения культур, для которых они не определены.
		/// Значения культур считаются не определенными, если <see cref="LocalizableString.CultureValues"/> возвращает
		/// <see langword="null"/>. Устанавливает значения согласно значению для культуры <see cref="GeneralResourceStorage.DefCulture"/>.
		/// </summary>
		/// <param name="caption">CAption.</param>
		private void SetAllCulturesCaptionWithDefaultIfNotExists(LocalizableString caption) {
			string value;
			// Missing cultures are filled only when the default culture has a value. Cultures that
			// already have a value are left as they are.
			if (caption.CultureValues.TryGetValue(GeneralResourceStorage.DefCulture, out value)) {
				string test;
				foreach (var culture in GeneralResourceStorage.Cultures) {
					if (!caption.CultureValues.TryGetValue(culture, out test)) {
						caption.SetCultureValue(culture, value);
					}
				}
			}
		}

		#endregion

		#region Methods : Protected

		/// <summary>
		/// Применяет мета-данные класса.
		/// </summary>
		/// <param name="reader">Поток чтения.</param>
		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base class reads its own properties first. This switch handles only the names
			// that belong to the column.
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				// Values go through the public setters, so every loaded flag also updates its
				// UseCustom marker.
				case ColumnPathPropertyName: {
					Path = reader.GetStringValue();
					break;
				} case ColumnMetaPathPropertyName: {
					// MetaPath resets Path in its setter, so if Path is read before MetaPath in
					// the stream, the loaded Path is lost and later resolved again.
					MetaPath = reader.GetStringValue();
					break;
				} case UseCustomCaptionPropertyName: {
					UseCustomCaption = reader.GetBoolValue();
					break;
				} case IdPropertyName: {
					ID = reader.GetStringValue();
					break;
				} case UidPropertyName: {
					UId = reader.GetGuidValue();
					break;
				} case NamePropertyName: {
					Name = reader.GetStringValue();
					break;
				} case CreatedInSchemaUIdPropertyName: {
					CreatedInSchemaUId = reader.GetGuidValue();
					break;
				} case ModifiedInSchemaUIdPropertyName: {
					ModifiedInSchemaUId = reader.GetGuidValue();
					break;
				} case IsVisiblePropertyName: {
					IsVisible = reader.GetBoolValue();
					break;
				} case IsHideablePropertyName: {
					IsHideable = reader.GetBoolValue();
					break;
				} case IsAlwaysSelectPropertyName: {
					IsAlwaysSelect = reader.GetBoolValue();
					break;
				} case MenuDisabledPropertyName: {
					MenuDisabled = reader.GetBoolValue();
					break;
				} case IsResizablePropertyName: {
					IsResizable = reader.GetBoolValue();
					break;
				} case IsSortablePropertyName: {
					IsSortable = reader.GetBoolValue();
					break;
				} case WidthPropertyName: {
					Width = reader.GetIntValue();
					break;
				} case OrderDirectionPropertyName: {
					OrderDirection = reader.GetEnumValue<OrderDirection>();
					break;
				} case OrderPositionPropertyName: {
					OrderPosition = reader.GetIntValue();
					break;
				} case RequiredPropertyName: {
					Required = reader.GetBoolValue();
					break;
				}
			}
		}
		#endregion

		#region Methods : Internal

		internal void Validate(Dictionary<string, string> validationInfo, object value) {
			// When server validation is off, no handler is called.
			if (!EnableServerValidation) {
				return;
			}
			// All Validating handlers share one key in the Events list, so they are combined into
			// a single multicast delegate.
			var validation = (Predicate<object>)Events[_eventValidating];
			if (validation != null) {
				var list = validation.GetInvocationList();
				foreach (var item in list) {
					var delegateItem = (Predicate<object>)item;
					var result = delegateItem(value);
					// The first failing handler records the column Name with an empty message, and
					// the loop stops. If Name is already recorded, later handlers still run but
					// add nothing.
					if (!result && !validationInfo.ContainsKey(Name)) {
						validationInfo.Add(Name, string.Empty);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Инициализирует значения локализуемых свойств.
		/// </summary>
		/// <param name="storage">Объект, обеспечивающий загрузку локализуемых ресурсов.</param>
		/// <param name="resourceManagerName">Идентификатор менеджера ресурсов.</param>
		/// <param name="resourceGroupName">Идентификатор группы ресурсов объекта.</param>
		/// <param name="resetCachedValues">Указывает на необходимость сброса закешированных значений.</param>
		internal void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName, string resourceGroupName, bool resetCachedValues) {
			// The caption's resource key is the group name joined with "Caption" by a dot.
			Caption.SetResourceInfo(storage, resourceManagerName, resourceGroupName.ConcatIfNotEmpty("Caption", "."), resetCachedValues);
		}

		/// <summary>
		/// Получает локализуемые значения свойств объекта.
		/// </summary>
		/// <param name="values">Список полученных локализуемых значений.</param>
		internal void GetLocalizableValues(ICollection<LocalizableValue> values) {
			// Only a custom caption is reported as a localizable value. A caption built from the
			// schema is not.
			if (UseCustomCaption) {
				values.Add(Caption);
			}
		}

		internal void ApplyProperties(EntitySchemaColumn schemaColumn, EntitySchema schema = null) {
			var dataSource = Owner as DataSource;
			if (dataSource == null) {
				// ApplyProperties needs a DataSource owner to resolve paths and captions, so it
				// throws when there is none.
				throw new InvalidObjectStateException();
			}
			// The schema column is stored as a new copy made from the given column.
			SchemaColumn = new EntitySchemaColumn(schemaColumn);

			// A Required value set on the column wins over the schema's requirement type. Both
			// Required and RequiredForEntity map to true.
			if (!UseCustomRequired) {
				Required = schemaColumn.RequirementType == EntitySchemaColumnRequirementType.ApplicationLevel 
					|| schemaColumn.RequirementType == EntitySchemaColumnRequirementType.DBLevel;
			}
			var newPath = string.Empty;
			if (schema == null) {
				// Without an explicit schema, the owner's schema resolves the path. The same
				// schema then builds the caption below.
				newPath = dataSource.Schema.GetSchemaColumnPathByMetaPath(MetaPath);
			} else {
				newPath = schema.GetSchemaColumnPathByMetaPath(MetaPath);
			}
			// A caption set through the Caption setter is kept. Otherwise the full caption is
			// rebuilt from the new path, and cultures without a value get the default culture's
			// value.
			if (!UseCustomCaption) {
				if (schema == null) {
					_caption = new LocalizableString(dataSource.Schema.GetSchemaColumnFullCaptionByPath(newPath, "."));
				} else {
					_caption = new LocalizableString(schema.GetSchemaColumnFullCaptionByPath(newPath, "."));
				}
				SetAllCulturesCaptionWithDefaultIfNotExists(_caption);
			}
			// Name is derived from the resolved path, and the Name setter copies it into
			// ValueColumnName and DisplayColumnName when the column is not a lookup. The explicit
			// assignments that follow then overwrite both, so they must stay after this line.
			Name = newPath.CleanUpColumnName();
			var postfix = schemaColumn.Name;
			// The prefix is everything in Name before the last occurrence of the schema column
			// name. For Name "AccountCity" and column name "City" the prefix is "Account".
			// LastIndexOf returns -1 if the column name does not occur in Name, and Substring then
			// throws ArgumentOutOfRangeException.
			var localCaptionPath = Name.Substring(0, Name.LastIndexOf(postfix));
			// The prefix is joined to the column's value name, so for prefix "Account" and value
			// name "CityId" this gives "AccountCityId".
			ValueColumnName = localCaptionPath + schemaColumn.ColumnValueName;
			DisplayColumnName = localCaptionPath + schemaColumn.DisplayColumnValueName;
			ReferenceValueListSchemaUId = schemaColumn.ReferenceValueListSchemaUId;
			// A column with no value list schema gets a null name, which the getter reports as an
			// empty string.
			ReferenceValueListSchemaName = schemaColumn.ReferenceValueListSchema == null ? null : schemaColumn.ReferenceValueListSchema.Name;
			ReferenceEnumType = schemaColumn.ReferenceEnumType;
			var referenceSchema = schemaColumn.ReferenceSchema;
			// Without a reference schema, the reference UId and name are cleared. The primary
			// column names keep their earlier values.
			if (referenceSchema == null) {
				ReferenceSchemaUId = Guid.Empty;
				ReferenceSchemaName = null;
			} else {
				ReferenceSchemaUId = referenceSchema.UId;
				ReferenceSchemaName = referenceSchema.Name;
				// Primary column names are copied only when the reference schema defines them;
				// otherwise earlier values stay.
				if (referenceSchema.PrimaryColumn != null) {
					ReferenceSchemaPrimaryColumnName = referenceSchema.PrimaryColumn.Name;
				}
				if (referenceSchema.PrimaryDisplayColumn != null) {
					ReferenceSchemaPrimaryDisplayColumnName = referenceSchema.PrimaryDisplayColumn.Name;
				}
				if (referenceSchema.PrimaryImageColumn != null) {
					ReferenceSchemaPrimaryImageColumnName = referenceSchema.PrimaryImageColumn.Name;
				}
			}
			// DataValueType is assigned last. IsLookup depends on it, so the Name setter above
			// still saw the type that was in place before this call.
			DataValueType = schemaColumn.DataValueType;
		}

		#endregion
		#region Methods : Public
		
		/// <summary>
		/// Записывает мета-данные класса.
		/// </summary>
		/// <param name="writer">Объект записи мета-данных.</param>
		public override void WriteMetaData(DataWriter writer) {
			// Each value is written with its default, and the writer is given that default so it
			// can tell when a value need not be written. ApplyMetaDataValue then falls back to the
			// same defaults on read.
			base.WriteMetaData(writer);
			writer.WriteValue(IdPropertyName, ID, string.Empty);
			writer.WriteValue(UidPropertyName, UId, Guid.Empty);
			writer.WriteValue(NamePropertyName, Name, string.Empty);
			writer.WriteValue(CreatedInSchemaUIdPropertyName, CreatedInSchemaUId, Guid.Empty);
			writer.WriteValue(ModifiedInSchemaUIdPropertyName, ModifiedInSchemaUId, Guid.Empty);
			writer.WriteValue(IsHideablePropertyName, IsHideable, IsHideableDefValue);
			writer.WriteValue(IsVisiblePropertyName, IsVisible, IsVisibleDefValue);
			writer.WriteValue(IsAlwaysSelectPropertyName, IsAlwaysSelect, IsAlwaysSelecteDefValue);
			// Path is read through its getter, so writing can trigger path resolution and cache
			// the result.
			writer.WriteValue(ColumnPathPropertyName, Path, string.Empty);
			writer.WriteValue(ColumnMetaPathPropertyName, MetaPath, string.Empty);
			writer.WriteValue(UseCustomCaptionPropertyName, UseCustomCaption, false);
			writer.WriteValue(MenuDisabledPropertyName, MenuDisabled, MenuDisabledDefValue);
			writer.WriteValue(IsResizablePropertyName, IsResizable, IsResizableDefValue);
			writer.WriteValue(IsSortablePropertyName, IsSortable, IsSortableDefValue);
			writer.WriteValue(WidthPropertyName, Width, WidthDefValue);
			writer.WriteValue(OrderDirectionPropertyName, OrderDirection, OrderDirectionDefValue);
			writer.WriteValue(OrderPositionPropertyName, OrderPosition, OrderPositionDefValue);
			writer.WriteValue(RequiredPropertyName, Required, RequiredDefValue);
		}

		public void OrderByAsc(int orderPosition) {
			// Direction and position are set together, and both update their override flags.
			OrderDirection = OrderDirection.Ascending;
			OrderPosition = orderPosition;
		}
		
		public void OrderByDesc(int orderPosition) {
			OrderDirection = OrderDirection.Descending;
			OrderPosition = orderPosition;
		}

		#endregion

		#region Methods : Public

		/// <summary>
		/// Создает копию <see cref="DataSourceStructureColumn"/>.
		/// </summary>
		/// <returns>Копия <see cref="DataSourceStructureColumn"/>.</returns>
		public virtual object Clone() {
			// Copies through the protected copy constructor. Subclasses override this method to
			// return their own type.
			return new DataSourceStructureColumn(this);
		}

		#endregion

		#region Constants : Private

		/// <summary>
		/// Имя св-ва <see cref="ID"/> при преобразовании в XML-объект.
		/// </summary>
		private const string IdPropertyName = "CP1"; // "ID"

		/// <summary>
		/// Имя св-ва <see cref="UId"/> при преобразовании в XML-объект.
		/// </summary>
		private const string UidPropertyName = "UId"; // "UId"

		/// <summary>
		/// Имя св-ва <see cref="Name"/> при преобразовании в XML-объект.
		/// </summary>
		private const string NamePropertyName = "CP3"; // "Name"

		/// <summary>
		/// Имя св-в <see cref="CreatedInSchemaUId"/> при преобразовании в XML-объект.
		/// </summary>
		private const string CreatedInSchemaUIdPropertyName = "CP5"; //"CreatedInSchemaUId"

		/// <summary>
		/// Имя св-вa <see cref="ModifiedInSchemaUId"/> при преобразовании в XML-объект.
		/// </summary>
		private const string ModifiedInSchemaUIdPropertyName = "CP6"; //"ModifiedInSchemaUId"

		/// <summary>
		/// Имя св-ва <see cref="IsVisible"/> при преобразовании в XML-объект.
		/// </summary>
		private const string IsVisiblePropertyName = "CP10"; // "IsVisible"

		/// <summary>
		/// Имя св-ва <see cref="IsHideable"/> при преобразовании в XML-объект.
		/// </summary>
		private const string IsHideablePropertyName = "CP15"; // "IsHideable"

		/// <summary>
		/// Имя св-ва <see cref="IsAlwaysSelect"/> при преобразовании в XML-объект.
		/// </summary>
		private const string IsAlwaysSelectPropertyName = "CP11"; // "IsAlwaysSelect"

		/// <summary>
		/// Имя св-ва <see cref="MenuDisabled"/> при преобразовании в XML-объект.
		/// </summary>
		private const string MenuDisabledPropertyName = "CP16"; // "MenuDisabled"

		/// <summary>
		/// Имя св-ва <see cref="IsResizable"/> при преобразовании в XML-объект.
		/// </summary>
		private const string IsResizablePropertyName = "CP17"; // "IsResizable"

		/// <summary>
		/// Имя св-ва <see cref="IsSortable"/> при преобразовании в XML-объект.
		/// </summary>
		private const string IsSortablePropertyName = "CP18"; // "IsSortable"
		
		/// <summary>
		/// Имя св-ва <see cref="Width"/> при преобразовании в XML-объект.
		/// </summary>
		private const string WidthPropertyName = "CP19"; // "Width"

		/// <summary>
		/// Имя св-ва <see cref="OrderDirection"/> при преобразовании в XML-объект.
		/// </summary>
		private const string OrderDirectionPropertyName = "CP20"; // "OrderDirection"

		/// <summary>
		/// Имя св-ва <see cref="OrderPosition"/> при преобразовании в XML-объект.
		/// </summary>
		private const string OrderPositionPropertyName = "CP21"; // "OrderPosition"

		/// <summary>
		/// Имя свойства <see cref="Path"/> при преобразовании в XML-объект.
		/// </summary>
		private const string ColumnPathPropertyName = "CP25"; // "Path"

		/// <summary>
		/// Имя св-ва <see cref="UseCustomCaption"/> при преобразовании в XML-объект.
		/// </summary>
		private const string UseCustomCaptionPropertyName = "CP26"; // "UseCustomCaption"

		/// <summary>
		/// Имя свойства <see cref="MetaPath"/> при преобразовании в XML.
		/// </summary>
		private const string ColumnMetaPathPropertyName = "CP27"; // "MetaPath"

		/// <summary>
		/// Имя св-ва <see cref="Required"/> при преобразовании в XML-объект.
		/// </summary>
		private const string RequiredPropertyName = "CP28"; // "Required";

		#endregion

		#region Fields : Private Static
		
		/// <summary>
		/// Список банд от которых зависит лейбл.
		/// </summary>
		private static readonly Collection<string> _captionDependences = new Collection<string> {
			"Name",
			"Caption"
		};

		#endregion
	}
}
