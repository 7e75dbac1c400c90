namespace Norlelia.UI.WebControls.Controls
{
	#region Imports

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Web.UI;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#endregion

	/// <exclude/>
	#region Attributes: DesignMode

	[DesignModeClass(ResourceManager = "Norlelia.UI.WebControls")]

	#region Attributes: DesignMode.Group

	[DesignModeGroup(Name = "General")]
	[DesignModeGroup(Name = "Data")]

	#endregion

	#region Attributes: DesignMode.Property

	[DesignModePropertyAttribute(Name = "ID", UsageType = DesignModeUsageType.InDeveloping, MetaPropertyName = "CO1")]
	[DesignModePropertyAttribute(Name = "UId", UsageType = DesignModeUsageType.InDeveloping, MetaPropertyName = "CO2")]
	[DesignModePropertyAttribute(Name = "Caption", UsageType = DesignModeUsageType.InDeveloping,
		ForeignPackageEditMode = ForeignPackageEditMode.Customization, MetaPropertyName = "CO3")]
	[DesignModePropertyAttribute(Name = "Name", IsRequired = true, MetaPropertyName = "CO4",
		UsageType = DesignModeUsageType.InDeveloping)]
	[DesignModePropertyAttribute(Name = "HierarchicalColumnName", Position = 4,
		Group = "Data", MetaPropertyName = "CO5")]
	[DesignModePropertyAttribute(Name = "PrimaryColumnName", Position = 1,
		Group = "Data", MetaPropertyName = "CO6")]
	[DesignModePropertyAttribute(Name = "PrimaryDisplayColumnName", Position = 2,
		Group = "Data", MetaPropertyName = "CO7")]
	[DesignModePropertyAttribute(Name = "PrimaryImageColumnName", Position = 3,
		Group = "Data", MetaPropertyName = "CO8")]
	[DesignModePropertyAttribute(Name = "Columns", Group = "Data", InnerProperty = true,
		UsageType = DesignModeUsageType.InDeveloping, MetaPropertyName = "CO9")]
	[DesignModePropertyAttribute(Name = "QuickViewColumns", Group = "Data", InnerProperty = true,
		UsageType = DesignModeUsageType.InDeveloping, MetaPropertyName = "CO11")]

	#endregion

	/// <summary>
	/// Специфицирует структуру серверного представления.
	/// </summary>
	/// <seealso cref="Designers.DataSourceStructureDesigner" />
	[PageDesigner(typeof(Designers.DataSourceStructureDesigner))]
	#endregion
	public abstract partial class DataSourceStructure : DataSourceStructureDesignItem, ICloneable
	{
		#region Constants: private

		private const string IdPropertyName = "CO1";
		// This name is written and read literally, unlike the coded names around it, so changing
		// it changes how stored metadata is matched.
		private const string UidPropertyName = "UId";
		private const string NamePropertyName = "CO4";
		private const string ColumnsPropertyName = "CO9";
		private const string QuickViewColumnsPropertyName = "CO11";
		private const string FiltersPropertyName = "CO13";
		private const string CreatedInSchemaUIdPropertyName = "CO19";
		private const string ModifiedInSchemaUIdPropertyName = "CO20";
		private const string CreatedInPackageIdPropertyName = "CO21";
		private const string QuickViewColumnsUIdPropertyName = "CO22";
		private const string FiltersUIdPropertyName = "CO23";
		private const string ColumnsUIdPropertyName = "CO24";

		#endregion

		#region Fields: Public

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected string _defaultName = string.Empty;

		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultHierarchicalColumnName = string.Empty;

		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultPrimaryColumnName = string.Empty;

		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultPrimaryDisplayColumnName = string.Empty;

		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultPrimaryImageColumnName = string.Empty;

		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultColumns = string.Empty;

		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected string _defaultQuickViewColumns = string.Empty;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected string _defaultFilters = string.Empty;

		#endregion

		#region Fields: Protected

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected Guid _defaultHierarchicalColumnUId = Guid.Empty;

		[CLSCompliant(false)]
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		protected Guid _defaultPrimaryColumnUId = Guid.Empty;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected Guid _defaultPrimaryDisplayColumnUId = Guid.Empty;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Соответствует спецификации: Оптимизация выполнения запросов")]
		[CLSCompliant(false)]
		protected Guid _defaultPrimaryImageColumnUId = Guid.Empty;
		#endregion

		#region Fields: Private

		/// <summary>
		/// Хранимый объект сессии
		/// </summary>
		private readonly UserConnection _userConnection;

		/// <summary>
		/// Коллекция колонок представления.
		/// </summary>
		private DataSourceStructureColumnCollection _columns;

		/// <summary>
		/// Коллекция колонок QuickView.
		/// </summary>
		private DataSourceStructureColumnCollection _quickViewColumns;

		/// <summary>
		/// Коллекция условий фильтрации представления.
		/// </summary>
		private DataSourceFilterCollection _filters;

		#endregion

		#region Constructors: Public

		/// <exclude/>
		protected DataSourceStructure() { }

		/// <exclude/>
		protected DataSourceStructure(UserConnection userConnection) {
			_userConnection = userConnection;
		}

		/// <exclude/>
		protected DataSourceStructure(DataSourceStructure source, Control owner)
			: base(source) {
			Owner = owner;
			ID = source.ID;
			Name = source.Name;
			_userConnection = source._userConnection;
			Caption = new LocalizableString(source.Caption);
			CreatedInSchemaUId = source.CreatedInSchemaUId;
			ModifiedInSchemaUId = source.ModifiedInSchemaUId;
			// ID and UId are copied before the cloned columns are added, and ParentSchema is set
			// only after all of them are added. The columns are cloned so that the copy and the
			// source never share column instances.
			Columns.ID = source.Columns.ID;
			Columns.UId = source.Columns.UId;
			foreach (DataSourceStructureColumn entitySchemaColumn in source.Columns) {
				Columns.Add((DataSourceStructureColumn) entitySchemaColumn.Clone());
			}
			Columns.ParentSchema = source.ParentSchema;
			QuickViewColumns.ID = source.QuickViewColumns.ID;
			QuickViewColumns.UId = source.QuickViewColumns.UId;
			foreach (DataSourceStructureColumn entitySchemaColumn in source.QuickViewColumns) {
				QuickViewColumns.Add((DataSourceStructureColumn) entitySchemaColumn.Clone());
			}
			QuickViewColumns.ParentSchema = source.ParentSchema;
			// Filters are rebuilt through the copying constructor with the new owner rather than
			// shared with the source. The setter also starts view-state tracking if needed.
			Filters = new DataSourceFilterCollection(source.Filters, owner);
		}

		#endregion

		#region Properties: Internal

		internal UserConnection UserConnection {
			get { return _userConnection; }
		}

		internal DataValueTypeManager DataValueTypeManager {
			get {
				// Requires the structure to have been built with a UserConnection. The
				// parameterless constructor leaves it null.
				return UserConnection.DataValueTypeManager;
			}
		}

		/// <exclude/>
		internal DataSource OwnerDataSource {
			// The cast throws when Owner is set and is not a DataSource. Clear depends on this
			// property.
			get { return (DataSource) Owner; }
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Признак иерархической структуры.
		/// </summary>
		public virtual bool IsHierarchical {
			get;
			set;
		}

		/// <summary>
		/// Имя колонки иерархии.
		/// </summary>
		public virtual string HierarchicalColumnName {
			get;
			set;
		}

		/// <summary>
		/// Имя первичной колонки.
		/// </summary>
		public virtual string PrimaryColumnName {
			get;
			set;
		}

		/// <summary>
		/// Имя первичной колонки для отображения.
		/// </summary>
		public virtual string PrimaryDisplayColumnName {
			get;
			set;
		}

		/// <summary>
		/// Имя первичной колонки изображения.
		/// </summary>
		public virtual string PrimaryImageColumnName {
			get;
			set;
		}

		/// <summary>
		/// Коллекция колонок представления.
		/// </summary>
		[ViewStateMember]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public DataSourceStructureColumnCollection Columns {
			get {
				if (_columns != null) {
					return _columns;
				}
				_columns = new DataSourceStructureColumnCollection(this);
				// A collection created lazily after tracking has begun must start tracking itself.
				// Otherwise changes made to it from now on would not be saved to view state.
				if (IsTrackingViewState) {
					((IStateManager) _columns).TrackViewState();
				}
				// Only Columns is wired to ColumnsChanged. Changes to QuickViewColumns or Filters
				// never raise the event. The handler is attached once, when the collection is
				// first created, so it is not attached again on later gets.
				_columns.CollectionChanged += OnColumns_CollectionChanged;
				return _columns;
			}
		}

		/// <summary>
		/// Коллекция колонок QuickView.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[ViewStateMember]
		public DataSourceStructureColumnCollection QuickViewColumns {
			get {
				if (_quickViewColumns != null) {
					return _quickViewColumns;
				}
				_quickViewColumns = new DataSourceStructureColumnCollection(this);
				if (IsTrackingViewState) {
					((IStateManager) _quickViewColumns).TrackViewState();
				}
				return _quickViewColumns;
			}
		}

		/// <summary>
		/// Коллекция условий фильтрации представления.
		/// </summary>
		[ViewStateMember]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public DataSourceFilterCollection Filters {
			get {
				if (_filters != null) {
					return _filters;
				}
				// The root filter group shares the structure's Owner and always has the internal
				// name "_RootGroup". Groups from CreateFiltersGroup get neither an owner nor this
				// name.
				_filters = new DataSourceFilterCollection {
					Owner = Owner,
					InternalName = "_RootGroup"
				};
				if (IsTrackingViewState) {
					((IStateManager) _filters).TrackViewState();
				}
				return _filters;
			}
			internal set {
				_filters = value;
				// An assigned collection is put into tracking when the structure already tracks,
				// for the same reason as the lazy getters. Null is accepted, and the next get then
				// creates a fresh root group.
				if (_filters != null && IsTrackingViewState) {
					((IStateManager) _filters).TrackViewState();
				}
			}
		}

		#endregion

		#region Events: Public

		public event NotifyCollectionChangedEventHandler ColumnsChanged;

		private void OnColumns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			// Changes made while view state is being restored are not reported. This keeps
			// ColumnsChanged from firing for columns that are only being rebuilt from a previous
			// request.
			if (!IsLoadingViewState) {
				OnChanged(e);
			}
		}

		/// <summary>
		/// Создает объект  DataSourceFilterExpression вложенный в фильтр.
		/// </summary>
		/// <param name="expressionType">Тип выражения (DataSourceFilterExpressionType).</param>
		/// <param name="targetColumnPath">Путь к колонке схемы (Currency.Name).</param>
		/// <param name="parameters">Коллекция параметров.</param>
		/// <param name="aggregationType">Тип автоагрегации.</param>
		/// <param name="macrosType">Тип макроса.</param>
		/// <param name="parametersValueType">Тип DataValueType параметров.</param>
		/// <param name="useDisplayValue">Признак того, что значением является текст, отображаемый пользователю.</param>
		/// <returns>Созданный экземпляор  DataSourceFilterExpression.</returns>
		private DataSourceFilterExpression CreateDataSourceFilterExpression(
				DataSourceFilterExpressionType expressionType, string targetColumnPath,
				IEnumerable<Object> parameters, AggregationTypeStrict aggregationType, EntitySchemaQueryMacrosType macrosType,
				DataValueType parametersValueType, bool useDisplayValue = false) {
			var result = new DataSourceFilterExpression(expressionType) {
				AggregationType = aggregationType,
				MacrosType = macrosType,
				TargetColumnPath = targetColumnPath
			};
			// Parameters are read only for the Parameter type. For every other type the sequence
			// is ignored and may be null, which is what the column, macro, function and exists
			// factories pass.
			if (expressionType == DataSourceFilterExpressionType.Parameter) {
				result.DataValueType = parametersValueType;
				foreach (Object parameterValue in parameters) {
					// Items that are already parameter values are added as given. Any other object
					// is wrapped. Without useDisplayValue, the object becomes the value with an
					// empty display text. With useDisplayValue, its ToString() text becomes the
					// display text and the value is null, so each item must then be non-null.
					if (parameterValue is DataSourceFilterExpressionParameterValue) {
						result.Parameters.Add(parameterValue as DataSourceFilterExpressionParameterValue);
					} else {
						if (!useDisplayValue) {
							result.Parameters.Add(new DataSourceFilterExpressionParameterValue(string.Empty, parameterValue));
						} else {
							result.Parameters.Add(new DataSourceFilterExpressionParameterValue(parameterValue.ToString(), null));
						}
					}
				}
			}
			return result;
		}

		#endregion

		#region Methods: Protected

		/// <exclude/>
		protected override void ApplyMetaDataValue(DataReader reader) {
			// Base properties are applied first. Names not listed here are ignored at this level.
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case IdPropertyName:
					ID = reader.GetStringValue();
					break;
				case UidPropertyName:
					UId = reader.GetGuidValue();
					break;
				case NamePropertyName:
					Name = reader.GetStringValue();
					break;
				case QuickViewColumnsUIdPropertyName:
					QuickViewColumns.UId = reader.GetGuidValue();
					// The collection ID is derived from its UId: the letter "c" followed by the 32
					// hex digits of the Guid in "N" format, with no hyphens or braces. For
					// example, UId 0f8fad5b-d9cb-469f-a165-70867728950e gives ID
					// "c0f8fad5bd9cb469fa16570867728950e". The same rule appears at 408, 412 and
					// in CompleteApplyingMetaDataValues, so keep all of them in step.
					QuickViewColumns.ID = "c" + QuickViewColumns.UId.ToString("N");
					break;
				case FiltersUIdPropertyName:
					Filters.UId = reader.GetGuidValue();
					Filters.ID = "c" + Filters.UId.ToString("N");
					break;
				case ColumnsUIdPropertyName:
					Columns.UId = reader.GetGuidValue();
					Columns.ID = "c" + Columns.UId.ToString("N");
					break;
				case QuickViewColumnsPropertyName:
					// Existing items are cleared first so that loading replaces the collection
					// instead of adding to it. The ID and UId set from the UId values are kept.
					QuickViewColumns.Clear();
					reader.ReadInto();
					QuickViewColumns.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case FiltersPropertyName:
					Filters.Clear();
					reader.ReadInto();
					Filters.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case ColumnsPropertyName:
					Columns.Clear();
					reader.ReadInto();
					Columns.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case CreatedInSchemaUIdPropertyName:
					CreatedInSchemaUId = reader.GetGuidValue();
					break;
				case ModifiedInSchemaUIdPropertyName:
					ModifiedInSchemaUId = reader.GetGuidValue();
					break;
				case CreatedInPackageIdPropertyName:
					CreatedInPackageId = reader.GetGuidValue();
					break;
			}
		}

		/// <exclude/>
		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
			// Runs after every stored value has been applied. Any collection whose UId was not in
			// the metadata gets a new Guid and a matching ID, so after loading all three
			// collections always have a non-empty UId. A structure loaded twice without stored
			// UIds therefore gets different IDs each time.
			if (QuickViewColumns.UId.IsEmpty()) {
				QuickViewColumns.UId = Guid.NewGuid();
				QuickViewColumns.ID = "c" + QuickViewColumns.UId.ToString("N");
			}
			if (Filters.UId.IsEmpty()) {
				Filters.UId = Guid.NewGuid();
				Filters.ID = "c" + Filters.UId.ToString("N");
			}
			if (Columns.UId.IsEmpty()) {
				Columns.UId = Guid.NewGuid();
				Columns.ID = "c" + Columns.UId.ToString("N");
			}
		}

		#endregion

		#region Methods: Internal

		internal virtual void OnChanged(NotifyCollectionChangedEventArgs e) {
			var handler = ColumnsChanged;
			if (handler != null) {
				handler(this, e);
			}
		}

		internal virtual void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
			string resourceGroupName, bool resetCachedValue) {
			// The group name becomes "<group>.Columns", or just "Columns" when resourceGroupName
			// is empty.
			string columnsGroup = StringUtilities.ConcatIfNotEmpty(new[] { resourceGroupName, "Columns" }, ".");
			Columns.InitializeLocalizableValues(storage, resourceManagerName, columnsGroup, resetCachedValue);
		}

		internal virtual void GetLocalizableValues(ICollection<LocalizableValue> values) {
			Columns.GetLocalizableValues(values);
		}

		// Only the caption and the columns hold localizable values. Quick-view columns and filters
		// are not loaded here.
		internal virtual void LoadLocalizableValues() {
			Caption.LoadCultureValues();
			Columns.LoadLocalizableValues();
		}
		#endregion

		#region Methods: Public

		/// <exclude/>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Each value equal to the given default is left out of the output. Reading then relies
			// on the defaults and on CompleteApplyingMetaDataValues for the missing UIds.
			writer.WriteValue(IdPropertyName, ID, string.Empty);
			writer.WriteValue(UidPropertyName, UId, Guid.Empty);
			writer.WriteValue(NamePropertyName, Name, _defaultName);
			// The UIds are written before the collections. When reading, these names set both the
			// UId and the derived ID, and the collection names only reload the items.
			writer.WriteValue(QuickViewColumnsUIdPropertyName, QuickViewColumns.UId, Guid.Empty);
			writer.WriteValue(FiltersUIdPropertyName, Filters.UId, Guid.Empty);
			writer.WriteValue(ColumnsUIdPropertyName, Columns.UId, Guid.Empty);
			// Each collection is written inside its own start/finish pair. The reader matches this
			// with ReadInto and ReadOut around ReadMetaData.
			writer.WriteStartCollection(ColumnsPropertyName);
			Columns.WriteMetaData(writer);
			writer.WriteFinishCollection();
			writer.WriteStartCollection(QuickViewColumnsPropertyName);
			QuickViewColumns.WriteMetaData(writer);
			writer.WriteFinishCollection();
			writer.WriteStartCollection(FiltersPropertyName);
			Filters.WriteMetaData(writer);
			writer.WriteFinishCollection();
			writer.WriteValue(CreatedInSchemaUIdPropertyName, CreatedInSchemaUId, Guid.Empty);
			writer.WriteValue(ModifiedInSchemaUIdPropertyName, ModifiedInSchemaUId, Guid.Empty);
			writer.WriteValue(CreatedInPackageIdPropertyName, CreatedInPackageId, Guid.Empty);
		}

		/// <summary>
		/// Сбрасывает полям значения по умолчанию.
		/// </summary>
		public virtual void Clear() {
			// IsLoadStructureScriptRegistered is reset only when the columns were already created,
			// so that the structure script is registered again for the new column set. This step
			// requires Owner to be a DataSource. Collections never created are left uncreated.
			if (_columns != null) {
				_columns.Clear();
				OwnerDataSource.IsLoadStructureScriptRegistered = false;
			}
			if (_quickViewColumns != null) {
				_quickViewColumns.Clear();
			}
			if (_filters != null) {
				_filters.Clear();
			}
		}

		/// <summary>
		/// Создает экземпляр колонки с выбранными значениями поля.
		/// </summary>
		/// <param name="schema">Схема сущности, которой принадлежит колонка.</param>	
		/// /// <param name="metaPath">Путь к колонке в метаданных.</param>		
		public DataSourceStructureColumn CreateColumn(EntitySchema schema, string metaPath) {
			if (schema == null) {
				throw new ArgumentNullException("schema");
			}
			EntitySchemaColumn schemaColumn = schema.FindSchemaColumnByMetaPath(metaPath);
			// A meta path that does not resolve gives null rather than an exception. Callers must
			// check for it. AddColumnByMetaPath passes the result straight to AddColumn, which
			// throws ArgumentNullException for null; the Try variants return null instead.
			if (schemaColumn == null) {
				return null;
			}
			// An owner that is not a DataSource is an invalid state here, although the local
			// variable is not used afterwards.
			DataSource owner = Owner as DataSource;
			if (owner == null) {
				throw new InvalidObjectStateException();
			}
			string path = schema.GetSchemaColumnPathByMetaPath(metaPath);
			string pathCaption = schema.GetSchemaColumnFullCaptionByPath(path, ".");
			var result = new DataSourceStructureColumn() {
				UId = Guid.NewGuid(),
				Owner = Owner,
				MetaPath = metaPath,
				MetaPathCaption = pathCaption
			};
			// Every created column is bound to these two manager names. ApplyProperties then
			// copies the rest of its settings from the schema column.
			result.EntitySchemaManagerName = "EntitySchemaManager";
			result.ValueListSchemaManagerName = "ValueListSchemaManager";
			result.ApplyProperties(schemaColumn);
			return result;
		}

		/// <summary>
		/// Добавляет колонку в коллекцию структуры.
		/// </summary>		
		public void AddColumn(DataSourceStructureColumn column) {
			if (column == null) {
				throw new ArgumentNullException("column");
			}
			// The primary and hierarchical columns are always selected, so that rows can be
			// identified and the tree can be built even when they are hidden. The comparison calls
			// Equals on column.Name, so a column without a name throws here.
			if (column.Name.Equals(PrimaryColumnName) || column.Name.Equals(HierarchicalColumnName)) {
				column.IsAlwaysSelect = true;
			}
			Columns.Add(column);
		}

		/// <summary>
		/// Создает и добавляет колокну структуры по пути к колонке схемы.
		/// </summary>		
		/// <param name="schemaColumnPath">Путь к колонки схемы.</param>
		public DataSourceStructureColumn AddColumnByPath(string schemaColumnPath) {
			DataSource owner = Owner as DataSource;
			if (owner == null) {
				throw new InvalidObjectStateException();
			}
			// The display path is first turned into a meta path, because column creation works
			// only on meta paths.
			string schemaMetaPath = owner.Schema.GetSchemaColumnMetaPathByPath(schemaColumnPath);
			return AddColumnByMetaPath(schemaMetaPath);
		}

		/// <summary>
		/// Создает и добавляет колокну структуры по пути к мета-колонке схемы.
		/// </summary>		
		/// <param name="schemaColumnMetaPath">Путь к мета-колонке схемы.</param>
		public DataSourceStructureColumn AddColumnByMetaPath(string schemaColumnMetaPath) {
			DataSource owner = Owner as DataSource;
			if (owner == null) {
				throw new InvalidObjectStateException();
			}
			DataSourceStructureColumn column = CreateColumn(owner.Schema, schemaColumnMetaPath);
			AddColumn(column);
			return column;
		}

		/// <summary>
		/// Если мета-колонка схемы с указанным путем существует, создает и добавляет в структуру соответствующую ей колонку.
		/// В противном случае возвращает null.
		/// </summary>
		/// <param name="schemaColumnMetaPath">Путь к мета-колонке схемы.</param>
		public DataSourceStructureColumn TryAddColumnByMetaPath(string schemaColumnMetaPath) {
			// Unlike AddColumnByMetaPath, a missing or non-DataSource owner gives null here
			// instead of an exception.
			DataSource owner = Owner as DataSource;
			if (owner == null) {
				return null;
			}
			DataSourceStructureColumn column = CreateColumn(owner.Schema, schemaColumnMetaPath);
			if (column == null) {
				return null;
			}
			AddColumn(column);
			return column;
		}

		/// <summary>
		/// Добавляет колонку в коллекцию структуры быстрого просмотра.
		/// </summary>
		/// <param name="column">Колонка структуры данных.</param>
		public void AddQuickViewColumn(DataSourceStructureColumn column) {
			if (column == null) {
				throw new ArgumentNullException("column");
			}
			// Quick-view columns skip the IsAlwaysSelect marking that AddColumn applies.
			QuickViewColumns.Add(column);
		}

		/// <summary>
		/// Создает и добавляет в коллекцию структуру по пути к колонке в схеме.
		/// </summary>		
		/// <param name="schemaColumnPath">Путь к колонки схемы.</param>
		/// <returns>Созданная колонка структуры.</returns>
		public DataSourceStructureColumn AddQuickViewColumnByPath(string schemaColumnPath) {
			DataSource owner = Owner as DataSource;
			if (owner == null) {
				throw new InvalidObjectStateException();
			}
			string schemaMetaPath = owner.Schema.GetSchemaColumnMetaPathByPath(schemaColumnPath);
			return AddQuickViewColumnByMetaPath(schemaMetaPath);
		}

		/// <summary>
		/// Создает и добавляет в коллекцию структуру по пути к мета-колонке схемы.
		/// </summary>		
		/// <param name="schemaColumnMetaPath">Путь к мета-колонке схемы.</param>
		/// <returns>Созданная колонка структуры.</returns>
		public DataSourceStructureColumn AddQuickViewColumnByMetaPath(string schemaColumnMetaPath) {
			DataSource owner = Owner as DataSource;
			if (owner == null) {
				throw new InvalidObjectStateException();
			}
			DataSourceStructureColumn column = CreateColumn(owner.Schema, schemaColumnMetaPath);
			AddQuickViewColumn(column);
			return column;
		}

		/// <summary>
		/// Если мета-колонка схемы с указанным путем существует, создает и добавляет в структуру соответствующую ей колонку быстрого просмотра.
		/// В противном случае возвращает null.
		/// </summary>
		/// <param name="schemaColumnMetaPath">Путь к мета-колонке схемы.</param>
		public DataSourceStructureColumn TryAddQuickViewColumnByMetaPath(string schemaColumnMetaPath) {
			DataSource owner = Owner as DataSource;
			if (owner == null) {
				return null;
			}
			DataSourceStructureColumn column = CreateColumn(owner.Schema, schemaColumnMetaPath);
			if (column == null) {
				return null;
			}
			QuickViewColumns.Add(column);
			return column;
		}

		/// <summary>
		/// Возвращает коллекцию колонок относящихся к суммарной строке.
		/// </summary>
		/// <param name="source">Перечисление всех колонок структуры.</param>
		public DataSourceStructureColumnCollection GetSummaryColumns(IEnumerable<DataSourceStructureColumn> source) {
			var result = new DataSourceStructureColumnCollection();
			foreach (DataSourceStructureColumn column in source) {
				// Null entries, hidden columns and columns with no summary aggregation are
				// skipped. The result is a new collection not tied to this structure, so adding to
				// it does not raise ColumnsChanged.
				if (column != null && column.SummaryAggregationType != AggregationType.None && column.IsVisible) {
					result.Add(column);
				}
			}
			return result;
		}

		/// <summary>
		/// Создает объект  DataSourceFilter.
		/// </summary>
		/// <param name="rootSchema">Корневая схема фильтра.</param>
		/// <param name="leftExpression">Левая часть фильтра.</param>
		/// <param name="comparisonType">Тип сравнения фильтра.</param>
		/// <param name="rightExpression">Правая чать фильтра.</param>
		/// <param name="useDiasplayValue">Необходимо ли использовать отображаемое значение параметра с типом Lookup.</param>
		/// <param name="trimDateTimeParameterToDate">Признак урезания времени в параметрах типа DateTime.</param>
		/// <returns>Созданный экземпляор  DataSourceFilter.</returns>
		public DataSourceFilter CreateFilter(EntitySchema rootSchema,
				DataSourceFilterExpression leftExpression, FilterComparisonType comparisonType,
				DataSourceFilterExpression rightExpression, bool useDiasplayValue = false,
				bool trimDateTimeParameterToDate = false) {
			// Every created filter is enabled. In the signature useDisplayValue comes before
			// trimDateTimeParameterToDate, and the wrapper methods pass the two flags in that
			// order.
			var result = new DataSourceFilter(rootSchema, comparisonType) {
				LeftExpression = leftExpression,
				RightExpression = rightExpression,
				IsEnabled = true,
				UseDisplayValue = useDiasplayValue,
				TrimDateTimeParameterToDate = trimDateTimeParameterToDate
			};

			return result;
		}

		/// <summary>
		/// Создает объект  DataSourceFilter с автоагрегацией.
		/// </summary>
		/// <param name="rootSchema">Корневая схема фильтра.</param>
		/// <param name="comparisonType">Тип сравнения фильтра.</param>
		/// <param name="leftExpressionColumnPath">Путь колонки для агрегации.</param>
		/// <param name="aggregationType">Тип автоагрегации.</param>
		/// <param name="rightExpressionParameterValues">Праваячасть фильтра.</param>
		/// <param name="trimDateTimeParameterToDate">Признак урезания времени в параметрах типа DateTime.</param>
		/// <param name="useDisplayValue">Необходимо ли использовать отображаемое значение параметра с типом Lookup.</param>
		/// <returns>Созданный экземпляор  DataSourceFilter.</returns>
		public DataSourceFilter CreateAggrigationFilter(EntitySchema rootSchema, FilterComparisonType comparisonType,
				string leftExpressionColumnPath, AggregationTypeStrict aggregationType, bool trimDateTimeParameterToDate = false,
				bool useDisplayValue = false, params Object[] rightExpressionParameterValues) {
			var parameters = new Collection<object>();
			// The params array is copied into a collection so that the IEnumerable overload does
			// the actual work.
			foreach (Object parameter in rightExpressionParameterValues) {
				parameters.Add(parameter);
			}
			return CreateAggrigationFilter(rootSchema, comparisonType, leftExpressionColumnPath, aggregationType,
				parameters, trimDateTimeParameterToDate, useDisplayValue);
		}

		/// <summary>
		/// Создает объект  DataSourceFilter с автоагрегацией.
		/// </summary>
		/// <param name="rootSchema">Корневая схема фильтра.</param>
		/// <param name="comparisonType">Тип сравнения фильтра.</param>
		/// <param name="leftExpressionColumnPath">Путь колонки для агрегации.</param>
		/// <param name="aggregationType">Тип автоагрегации.</param>
		/// <param name="rightExpressionParameterValues">Праваячасть фильтра.</param>
		/// <param name="trimDateTimeParameterToDate">Признак урезания времени в параметрах типа DateTime.</param>
		/// <param name="useDisplayValue">Необходимо ли использовать отображаемое значение параметра с типом Lookup.</param>
		/// <returns>Созданный экземпляор  DataSourceFilter.</returns>
		public DataSourceFilter CreateAggrigationFilter(EntitySchema rootSchema, FilterComparisonType comparisonType,
				string leftExpressionColumnPath, AggregationTypeStrict aggregationType,
				IEnumerable<Object> rightExpressionParameterValues, bool trimDateTimeParameterToDate = false,
				bool useDisplayValue = false) {
			// The left side aggregates the column. The right side holds the plain parameter
			// values, with no data value type set.
			DataSourceFilterExpression leftExpression = CreateDataSourceFilterExpression(leftExpressionColumnPath,
				aggregationType);
			DataSourceFilterExpression rightExpressions = CreateDataSourceFilterExpression(rightExpressionParameterValues);
			return CreateFilter(rootSchema, leftExpression, comparisonType, rightExpressions,
				useDisplayValue, trimDateTimeParameterToDate);
		}

		/// <summary>
		/// Создает объект  DataSourceFilter с макросами.
		/// </summary>
		/// <param name="rootSchema">Корневая схема фильтра.</param>
		/// <param name="comparisonType">Тип сравнения фильтра.</param>
		/// <param name="leftExpressionColumnPath">Путь колонки для агрегации.</param>
		/// <param name="macrosType">Тип макроса.</param>
		/// <param name="trimDateTimeParameterToDate">Признак урезания времени в параметрах типа DateTime.</param>
		/// <param name="useDisplayValue">Необходимо ли использовать отображаемое значение параметра с типом Lookup.</param>
		/// <returns>Созданный экземпляор  DataSourceFilter.</returns>
		public DataSourceFilter CreateMacrosFilter(EntitySchema rootSchema, FilterComparisonType comparisonType,
				string leftExpressionColumnPath, EntitySchemaQueryMacrosType macrosType,
				bool trimDateTimeParameterToDate = false, bool useDisplayValue = false) {
			DataSourceFilterExpression leftExpression = CreateDataSourceFilterExpression(leftExpressionColumnPath);
			// The right side is a macro expression with an empty column path. The macro supplies
			// the compared value.
			DataSourceFilterExpression rightExpressions = CreateDataSourceFilterExpression(macrosType);
			return CreateFilter(rootSchema, leftExpression, comparisonType, rightExpressions,
				useDisplayValue, trimDateTimeParameterToDate);
		}

		/// <summary>
		/// Создает объект  DataSourceFilter, фильтрующий колонку по значению NULL.
		/// </summary>
		/// <param name="rootSchema">Корневая схема фильтра.</param>
		/// <param name="targetColumnPath">Путь колонки для агрегации.</param>
		/// <returns>Созданный экземпляор  DataSourceFilter.</returns>
		public DataSourceFilter CreateIsNullFilter(EntitySchema rootSchema, string targetColumnPath) {
			DataSourceFilterExpression leftExpression = CreateDataSourceFilterExpression(targetColumnPath);
			// IsNull and IsNotNull have no right side, so a null right expression is passed on
			// purpose.
			return CreateFilter(rootSchema, leftExpression, FilterComparisonType.IsNull, null);
		}

		/// <summary>
		/// Создает объект  DataSourceFilter, фильтрующий колонку по значению не NULL.
		/// </summary>
		/// <param name="rootSchema">Корневая схема фильтра.</param>
		/// <param name="targetColumnPath">Путь колонки для агрегации.</param>
		/// <returns>Созданный экземпляор  DataSourceFilter.</returns>
		public DataSourceFilter CreateIsNotNullFilter(EntitySchema rootSchema, string targetColumnPath) {
			DataSourceFilterExpression leftExpression = CreateDataSourceFilterExpression(targetColumnPath);
			return CreateFilter(rootSchema, leftExpression, FilterComparisonType.IsNotNull, null);
		}

		/// <summary>
		/// Создает фильтр, фильтрующий значения, содержащиеся в выборке данных фильтра вложенной схемы, путь к которой указан,
		/// по значению в колонке по умолчанию.
		/// </summary>
		/// <param name="rootSchema">Корневая схема фильтра.</param>
		/// <param name="targetColumnPath">Путь колонки для агрегации.</param>
		/// <returns>Созданный экземпляор  DataSourceFilter.</returns>
		public DataSourceFilter CreateExistsFilter(EntitySchema rootSchema, string targetColumnPath) {
			// An exists filter has no real left operand. The left side is typed None, and the
			// column path goes into the right-hand Exists expression.
			DataSourceFilterExpression leftExpression = new DataSourceFilterExpression(
				DataSourceFilterExpressionType.None);
			DataSourceFilterExpression rightExpression = CreateDataSourceFilterExistsExpression(targetColumnPath);
			return new DataSourceFilter(rootSchema, FilterComparisonType.Exists, leftExpression, rightExpression) {
				IsEnabled = true
			};
		}

		/// <summary>
		/// Создает объект  DataSourceFilter с параметрами.
		/// </summary>
		/// <param name="rootSchema">Корневая схема фильтра.</param>
		/// <param name="comparisonType">Тип сравнения фильтра.</param>
		/// <param name="leftExpressionColumnPath">Путь колонки для агрегации.</param>
		/// <param name="useDisplayValue">Необходимо ли использовать отображаемое значение параметра с типом Lookup.</param>
		/// <param name="rightExpressionParameterValues">Значение параметра с описанием.</param>
		/// <returns>Созданный экземпляор  DataSourceFilter.</returns>
		public DataSourceFilter CreateFilterWithParameters(EntitySchema rootSchema, FilterComparisonType comparisonType, 
				string leftExpressionColumnPath, bool useDisplayValue, params DataSourceFilterExpressionParameterValue[] rightExpressionParameterValues) {
			DataSourceFilterExpression leftExpression = CreateDataSourceFilterExpression(leftExpressionColumnPath);
			// The typed parameter values are passed through an array that binds as
			// IEnumerable<Object>, so they reach the private factory unchanged and are never
			// re-wrapped.
			DataSourceFilterExpression rightExpression = CreateDataSourceFilterExpression(rightExpressionParameterValues, 
				null, useDisplayValue);
			DataSourceFilter result = CreateFilter(rootSchema, leftExpression, comparisonType, rightExpression, useDisplayValue);
			return result;
		}

		/// <summary>
		/// Создает объект  DataSourceFilter с параметрами.
		/// </summary>
		/// <param name="rootSchema">Корневая схема фильтра.</param>
		/// <param name="comparisonType">Тип сравнения фильтра.</param>
		/// <param name="leftExpressionColumnPath">Путь колонки для агрегации.</param>
		/// <param name="useDisplayValue">Необходимо ли использовать отображаемое значение параметра с типом Lookup.</param>
		/// <param name="rightExpressionParameterValues">Значение параметра с описанием.</param>
		/// <returns>Созданный экземпляор  DataSourceFilter.</returns>
		public DataSourceFilter CreateFilterWithParameters(EntitySchema rootSchema, FilterComparisonType comparisonType, 
				string leftExpressionColumnPath, bool useDisplayValue, IEnumerable<DataSourceFilterExpressionParameterValue> rightExpressionParameterValues) {
			DataSourceFilterExpression leftExpression = CreateDataSourceFilterExpression(leftExpressionColumnPath);
			DataSourceFilterExpression rightExpression = CreateDataSourceFilterExpression(rightExpressionParameterValues,
				null, useDisplayValue);
			DataSourceFilter result = CreateFilter(rootSchema, leftExpression, comparisonType, rightExpression, useDisplayValue);
			return result;
		}

		/// <summary>
		/// Создает объект  DataSourceFilter с параметрами.
		/// </summary>
		/// <param name="rootSchema">Корневая схема фильтра.</param>
		/// <param name="comparisonType">Тип сравнения фильтра.</param>
		/// <param name="leftExpressionColumnPath">Путь колонки для агрегации.</param>
		/// <param name="useDisplayValue">Необходимо ли использовать отображаемое значение параметра с типом Lookup.</param>
		/// <param name="rightExpressionParameterValues">Значение параметра с описанием.</param>
		/// <returns>Созданный экземпляор  DataSourceFilter.</returns>
		public DataSourceFilter CreateFilterWithParameters(EntitySchema rootSchema, FilterComparisonType comparisonType, 
				string leftExpressionColumnPath, bool useDisplayValue, params Object[] rightExpressionParameterValues) {
			DataSourceFilterExpression leftExpression = CreateDataSourceFilterExpression(leftExpressionColumnPath);
			DataSourceFilterExpression rightExpression = CreateDataSourceFilterExpression(rightExpressionParameterValues,
				null, useDisplayValue);
			DataSourceFilter result = CreateFilter(rootSchema, leftExpression, comparisonType, rightExpression, useDisplayValue);
			return result;
		}

		/// <summary>
		/// Создает объект  DataSourceFilter с параметрами.
		/// </summary>
		/// <param name="rootSchema">Корневая схема фильтра.</param>
		/// <param name="comparisonType">Тип сравнения фильтра.</param>
		/// <param name="leftExpressionColumnPath">Путь колонки для агрегации.</param>
		/// <param name="rightExpressionParameterValues">Значение параметра с описанием.</param>
		/// <param name="useDisplayValue">Необходимо ли использовать отображаемое значение параметра с типом Lookup.</param>
		/// <returns>Созданный экземпляор  DataSourceFilter.</returns>
		public DataSourceFilter CreateFilterWithParameters(EntitySchema rootSchema, FilterComparisonType comparisonType, 
				string leftExpressionColumnPath, IEnumerable<Object> rightExpressionParameterValues, bool useDisplayValue = false) {
			DataSourceFilterExpression leftExpression = CreateDataSourceFilterExpression(leftExpressionColumnPath);
			DataSourceFilterExpression rightExpression = CreateDataSourceFilterExpression(rightExpressionParameterValues,
				null, useDisplayValue);
			DataSourceFilter result = CreateFilter(rootSchema, leftExpression, comparisonType, rightExpression, useDisplayValue);
			return result;
		}

		/// <summary>
		/// Создает объект  DataSourceFilter с параметрами.
		/// </summary>
		/// <param name="rootSchema">Корневая схема фильтра.</param>
		/// <param name="comparisonType">Тип сравнения фильтра.</param>
		/// <param name="leftExpressionColumnPath">Путь колонки для агрегации.</param>
		/// <param name="rightExpressionParameterValues">Значение параметра с описанием.</param>
		/// <returns>Созданный экземпляор  DataSourceFilter.</returns>
		public DataSourceFilter CreateFilterWithParameters(EntitySchema rootSchema, FilterComparisonType comparisonType,
				string leftExpressionColumnPath, params Object[] rightExpressionParameterValues) {
			// The explicit false makes this call resolve to the overload that takes
			// useDisplayValue.
			return CreateFilterWithParameters(rootSchema, comparisonType, leftExpressionColumnPath, false,
				rightExpressionParameterValues);
		}

		/// <summary>
		/// Создает объект  DataSourceFilter с параметрами.
		/// </summary>
		/// <param name="rootSchema">Корневая схема фильтра.</param>
		/// <param name="comparisonType">Тип сравнения фильтра.</param>
		/// <param name="leftExpressionColumnMetaPath">Путь к мета-колонке для агрегации.</param>
		/// <param name="useDisplayValue">Необходимо ли использовать отображаемое значение параметра с типом Lookup.</param>
		/// <param name="rightExpressionParameterValues">Значение параметра с описанием.</param>
		/// <returns>Созданный экземпляор  DataSourceFilter.</returns>
		public DataSourceFilter CreateFilterWithParametersByMetaPath(EntitySchema rootSchema,
				FilterComparisonType comparisonType, string leftExpressionColumnMetaPath, bool useDisplayValue,
				params Object[] rightExpressionParameterValues) {
			// rootSchema must not be null, because the meta path is resolved on it before anything
			// else happens.
			string leftExpressionColumnPath = rootSchema.GetSchemaColumnPathByMetaPath(leftExpressionColumnMetaPath);
			return CreateFilterWithParameters(rootSchema, comparisonType, leftExpressionColumnPath, useDisplayValue,
				rightExpressionParameterValues);
		}

		/// <summary>
		/// Создает объект  DataSourceFilter с параметрами.
		/// </summary>
		/// <param name="rootSchema">Корневая схема фильтра.</param>
		/// <param name="comparisonType">Тип сравнения фильтра.</param>
		/// <param name="leftExpressionColumnMetaPath">Путь к мета-колонке для агрегации.</param>
		/// <param name="rightExpressionParameterValues">Значение параметра с описанием.</param>
		/// <returns>Созданный экземпляор  DataSourceFilter.</returns>
		public DataSourceFilter CreateFilterWithParametersByMetaPath(EntitySchema rootSchema,
				FilterComparisonType comparisonType, string leftExpressionColumnMetaPath,
				params Object[] rightExpressionParameterValues) {
			return CreateFilterWithParametersByMetaPath(rootSchema, comparisonType, leftExpressionColumnMetaPath,
				false, rightExpressionParameterValues);
		}

		/// <summary>
		/// Создает экземпляр класса  DataSourceFilterExpression с функцией  DatePart.
		/// </summary>
		public DataSourceFilterExpression CreateDatePartFunctionFilterExpression
			(string targetColumnPath, EntitySchemaDatePartQueryFunctionInterval interval) {
			DataSourceFilterExpression result = CreateDataSourceFilterExpression(
				DataSourceFilterExpressionType.Function, targetColumnPath, null,
				AggregationTypeStrict.None, EntitySchemaQueryMacrosType.None, null);
			// The interval is stored under the key "DatePartFunctionInterval". Code that reads
			// function parameters must use the same key.
			result.Function = DataSourceFilterFunction.DatePart;
			result.FunctionParameters.Add("DatePartFunctionInterval", interval);
			return result;
		}

		/// <summary>
		/// Создает экземпляр класса  DataSourceFilterExpression с функцией  Upper.
		/// </summary>
		public DataSourceFilterExpression CreateUpperFunctionFilterExpression(string targetColumnPath) {
			DataSourceFilterExpression result = CreateDataSourceFilterExpression(
				DataSourceFilterExpressionType.Function, targetColumnPath, null,
				AggregationTypeStrict.None, EntitySchemaQueryMacrosType.None, null);
			result.Function = DataSourceFilterFunction.Upper;
			return result;
		}

		/// <summary>
		/// Создает экземпляр класса  DataSourceFilterExpression с функцией  Cast.
		/// </summary>
		public DataSourceFilterExpression CreateCastFunctionFilterExpression
			(string targetColumnPath, DBDataValueType castType) {
			DataSourceFilterExpression result = CreateDataSourceFilterExpression(
				DataSourceFilterExpressionType.Function, targetColumnPath, null,
				AggregationTypeStrict.None, EntitySchemaQueryMacrosType.None, null);
			result.Function = DataSourceFilterFunction.Cast;
			// The target type is stored under the key "CastType".
			result.FunctionParameters.Add("CastType", castType);
			return result;
		}

		/// <summary>
		/// Создает экземпляр класса  DataSourceFilterExpression с функцией  Coalesce.
		/// </summary>
		public DataSourceFilterExpression CreateCoalesceFunctionFilterExpression
			(Collection<string> targetColumnPaths) {
			// Coalesce has no single target column. Its columns are stored as numbered function
			// parameters instead.
			DataSourceFilterExpression result = CreateDataSourceFilterExpression(
				DataSourceFilterExpressionType.Function, string.Empty, null,
				AggregationTypeStrict.None, EntitySchemaQueryMacrosType.None, null);
			result.Function = DataSourceFilterFunction.Coalesce;
			int i = 0;
			foreach (string columnPath in targetColumnPaths) {
				// Keys are numbered from zero in enumeration order. For example, paths ["A",
				// "B.Name"] give Column0 = "A" and Column1 = "B.Name". An empty collection leaves
				// the function with no columns.
				result.FunctionParameters.Add("Column" + i, columnPath);
				i++;
			}
			return result;
		}

		/// <summary>
		/// Создает экземпляр класса  DataSourceFilterExpression с типом SchemaColumn.
		/// </summary>
		public DataSourceFilterExpression CreateDataSourceFilterExpression(string targetColumnPath) {
			return CreateDataSourceFilterExpression(
				DataSourceFilterExpressionType.SchemaColumn, targetColumnPath, null,
				AggregationTypeStrict.None, EntitySchemaQueryMacrosType.None, null);
		}

		/// <summary>
		/// Создает экземпляр класса  DataSourceFilterExpression с типом Aggregation.
		/// </summary>
		public DataSourceFilterExpression CreateDataSourceFilterExpression(string targetColumnPath,
				AggregationTypeStrict aggregationType) {
			return CreateDataSourceFilterExpression(
				DataSourceFilterExpressionType.Aggregation, targetColumnPath, null,
				aggregationType, EntitySchemaQueryMacrosType.None, null);
		}

		/// <summary>
		/// Создает экземпляр класса  DataSourceFilterExpression с типом Macros.
		/// </summary>
		public DataSourceFilterExpression CreateDataSourceFilterExpression(EntitySchemaQueryMacrosType macrosType) {
			return CreateDataSourceFilterExpression(
				DataSourceFilterExpressionType.Macros, string.Empty, null,
				AggregationTypeStrict.None, macrosType, null);
		}

		/// <summary>
		/// Создает экземпляр класса  DataSourceFilterExpression с типом Parameter.
		/// </summary>
		public DataSourceFilterExpression CreateDataSourceFilterExpression(IEnumerable<Object> parameters, DataValueType parametersValueType = null, bool useDisplayValue = false) {
			return CreateDataSourceFilterExpression(
				DataSourceFilterExpressionType.Parameter, string.Empty, parameters,
				AggregationTypeStrict.None, EntitySchemaQueryMacrosType.None, parametersValueType, useDisplayValue);
		}
		
		/// <summary>
		/// Создает экземпляр класса  DataSourceFilterExpression с типом Parameter.
		/// </summary>
		public DataSourceFilterExpression CreateDataSourceFilterExpression(params Object[] parameters) {
			var parameterValues = new Collection<Object>();
			foreach (Object parameterValue in parameters) {
				parameterValues.Add(parameterValue);
			}
			return CreateDataSourceFilterExpression(
				DataSourceFilterExpressionType.Parameter, string.Empty, parameterValues,
				AggregationTypeStrict.None, EntitySchemaQueryMacrosType.None, null);
		}

		/// <summary>
		/// Создает экземпляр класса  DataSourceFilterExpression с типом Parameter.
		/// </summary>
		public DataSourceFilterExpression CreateDataSourceFilterExpression(Collection<DataSourceFilterExpressionParameterValue> parameters, DataValueType parametersValueType = null) {
			var result = CreateDataSourceFilterExpression(
				DataSourceFilterExpressionType.Parameter, string.Empty, null,
				AggregationTypeStrict.None, EntitySchemaQueryMacrosType.None, parametersValueType);
			// The given values are added without wrapping, after an expression is built with no
			// parameters. This overload ignores useDisplayValue.
			result.Parameters.AddRange(parameters);
			return result;
		}
		
		/// <summary>
		/// Создает экземпляр класса  DataSourceFilterExpression с типом Parameter.
		/// </summary>
		public DataSourceFilterExpression CreateDataSourceFilterExpression(params DataSourceFilterExpressionParameterValue[] parameters) {
			var parameterValues = new Collection<Object>();
			foreach (DataSourceFilterExpressionParameterValue parameterValue in parameters) {
				parameterValues.Add(parameterValue);
			}
			// Each value is passed as an object, and the private factory then adds it unchanged
			// because it is already a parameter value.
			return CreateDataSourceFilterExpression(parameterValues);
		}

		/// <summary>
		/// Создает экземпляр класса  DataSourceFilterExpression с типом Exists.
		/// </summary>
		public DataSourceFilterExpression CreateDataSourceFilterExistsExpression(string targetColumnPath) {
			return CreateDataSourceFilterExpression(
				DataSourceFilterExpressionType.Exists, targetColumnPath, null,
				AggregationTypeStrict.None, EntitySchemaQueryMacrosType.None, null);
		}

		/// <summary>
		/// Создает экземпляр класса  DataSourceFilterCollection (группа). 
		/// </summary>
		/// <param name="groupName">Имя группы.</param>
		/// <param name="logicalOperation">Логическая операция, для элементов группы.</param>
		public DataSourceFilterCollection CreateFiltersGroup(string groupName = null,
				LogicalOperationStrict logicalOperation = LogicalOperationStrict.And) {
			// The group gets no Owner and no UId here. It is not part of Filters until the caller
			// adds it.
			return new DataSourceFilterCollection() {
				InternalName = groupName,
				InternalLogicalOperation = logicalOperation
			};
		}

		#endregion

	}

}
