namespace Norlelia.Core.Entities
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.DB;

	#region Class: EntitySchema

	/// <summary>
	/// Schema of an entity: its table, columns, primary columns and indexes. Generated schema
	/// classes fill it by overriding the Initialize methods, which the constructor calls.
	/// </summary>
	[Serializable]
	[DesignModeProperty(Name = "Columns", UsageType = DesignModeUsageType.None, MetaPropertyName = ColumnsMetaName)]
	[DesignModeProperty(Name = "Indexes", UsageType = DesignModeUsageType.None)]
	public class EntitySchema : Schema, ISchemaManagerSchema<EntitySchema>
	{

		#region Constants: Private

		private const char PathSeparator = '.';

		#endregion

		#region Fields: Public

		/// <summary>
		/// Parent schema unique identifier of the root schemas (those that have no parent schema).
		/// </summary>
		public static readonly Guid BaseSchemaUId = Guid.Empty;

		#endregion

		#region Fields: Private

		[NonSerialized]
		private readonly EntitySchemaManager _entitySchemaManager;
		private EntitySchemaColumnCollection _columns;
		private EntitySchemaIndexCollection _indexes;
		private const string ParentSchemaUIdMetaName = "ParentSchemaUId";
		private const string IsVirtualMetaName = "IsVirtual";
		private const string IsDBViewMetaName = "IsDBView";
		private const string IsTrackChangesInDBMetaName = "IsTrackChangesInDB";
		private const string AdministratedByRecordsMetaName = "AdministratedByRecords";
		private const string AdministratedByOperationsMetaName = "AdministratedByOperations";
		private const string AdministratedByColumnsMetaName = "AdministratedByColumns";
		private const string UseMasterRecordRightsMetaName = "UseMasterRecordRights";
		private const string MasterRecordSchemaNameMetaName = "MasterRecordSchemaName";
		private const string UseRecordDeactivationMetaName = "UseRecordDeactivation";
		private const string ColumnsMetaName = "Columns";
		private const string PrimaryColumnUIdMetaName = "PrimaryColumnUId";
		private const string PrimaryDisplayColumnUIdMetaName = "PrimaryDisplayColumnUId";
		private const string HierarchyColumnUIdMetaName = "HierarchyColumnUId";
		private Guid _primaryColumnUIdToRead;
		private Guid _primaryDisplayColumnUIdToRead;
		private Guid _hierarchyColumnUIdToRead;
		private Guid _parentSchemaUId;
		[NonSerialized]
		private EntitySchema _parentSchema;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Creates a schema of the manager and runs the Initialize methods: properties first, then
		/// the primary and audit columns, the columns and the indexes.
		/// </summary>
		public EntitySchema(EntitySchemaManager entitySchemaManager) : base(entitySchemaManager) {
			_entitySchemaManager = entitySchemaManager;
			_columns = new EntitySchemaColumnCollection(this);
			_indexes = new EntitySchemaIndexCollection(this);
			InitializeProperties();
			InitializePrimaryColumn();
			InitializePrimaryDisplayColumn();
			InitializePrimaryImageColumn();
			InitializeHierarchyColumn();
			InitializeCreatedOnColumn();
			InitializeCreatedByColumn();
			InitializeModifiedOnColumn();
			InitializeModifiedByColumn();
			InitializeColumns();
			InitializeIndexes();
		}

		/// <summary>
		/// Creates a copy of the source schema with copies of its columns and indexes.
		/// </summary>
		public EntitySchema(EntitySchema source) : this(source, false) {
		}

		/// <summary>
		/// Creates a copy of the source schema. A shallow copy shares the source's column and index
		/// collections.
		/// </summary>
		public EntitySchema(EntitySchema source, bool isShallowClone) : base(source) {
			_entitySchemaManager = source._entitySchemaManager;
			_parentSchemaUId = source._parentSchemaUId;
			_parentSchema = source._parentSchema;
			DBInheritanceType = source.DBInheritanceType;
			IsDBView = source.IsDBView;
			IsVirtual = source.IsVirtual;
			IsTrackChangesInDB = source.IsTrackChangesInDB;
			UseDenyRecordRights = source.UseDenyRecordRights;
			AdministratedByRecords = source.AdministratedByRecords;
			AdministratedByOperations = source.AdministratedByOperations;
			AdministratedByColumns = source.AdministratedByColumns;
			UseMasterRecordRights = source.UseMasterRecordRights;
			MasterRecordSchemaName = source.MasterRecordSchemaName;
			RightSchemaName = source.RightSchemaName;
			UseRecordDeactivation = source.UseRecordDeactivation;
			Kind = source.Kind;
			if (isShallowClone) {
				_columns = source._columns;
				_indexes = source._indexes;
			} else {
				_columns = new EntitySchemaColumnCollection(this);
				foreach (EntitySchemaColumn column in source.Columns) {
					_columns.Add(new EntitySchemaColumn(column) { ParentMetaSchema = this });
				}
				_indexes = new EntitySchemaIndexCollection(this, source.Indexes);
			}
			PrimaryColumn = FindCopiedColumn(source.PrimaryColumn);
			PrimaryDisplayColumn = FindCopiedColumn(source.PrimaryDisplayColumn);
			PrimaryImageColumn = FindCopiedColumn(source.PrimaryImageColumn);
			PrimaryColorColumn = FindCopiedColumn(source.PrimaryColorColumn);
			HierarchyColumn = FindCopiedColumn(source.HierarchyColumn);
			OneToOneParentAssociationColumn = FindCopiedColumn(source.OneToOneParentAssociationColumn);
			CreatedOnColumn = FindCopiedColumn(source.CreatedOnColumn);
			CreatedByColumn = FindCopiedColumn(source.CreatedByColumn);
			ModifiedOnColumn = FindCopiedColumn(source.ModifiedOnColumn);
			ModifiedByColumn = FindCopiedColumn(source.ModifiedByColumn);
		}

		#endregion

		#region Properties: Public

		public EntitySchemaManager EntitySchemaManager {
			get {
				return _entitySchemaManager;
			}
		}

		public DataValueTypeManager DataValueTypeManager {
			get {
				return _entitySchemaManager.DataValueTypeManager;
			}
		}

		public SystemValueManager SystemValueManager {
			get {
				return _entitySchemaManager.SystemValueManager;
			}
		}

		[MetaTypeProperty("{E5DBC666-AD75-4037-A2D4-39CAA3342572}")]
		public EntitySchemaColumnCollection Columns {
			get {
				return _columns;
			}
		}

		[MetaTypeProperty("{0AA1E4DD-8638-4A28-97D1-7BCA410A72D0}")]
		public EntitySchemaIndexCollection Indexes {
			get {
				return _indexes;
			}
		}

		public EntitySchemaColumn PrimaryColumn { get; set; }

		public EntitySchemaColumn PrimaryDisplayColumn { get; set; }

		public EntitySchemaColumn PrimaryImageColumn { get; set; }

		public EntitySchemaColumn PrimaryColorColumn { get; set; }

		public EntitySchemaColumn HierarchyColumn { get; set; }

		/// <summary>
		/// Column that joins the schema's table to the parent schema's table when the schema inherits
		/// by <see cref="EntitySchemaDBInheritanceType.OneToOneParentAssociation"/>.
		/// </summary>
		public EntitySchemaColumn OneToOneParentAssociationColumn { get; set; }

		/// <summary>
		/// Process that handles the events of the schema; null until the designer makes one.
		/// </summary>
		public Norlelia.Core.Process.ProcessSchema EventsProcessSchema { get; set; }

		public EntitySchemaColumn CreatedOnColumn { get; set; }

		public EntitySchemaColumn CreatedByColumn { get; set; }

		public EntitySchemaColumn ModifiedOnColumn { get; set; }

		public EntitySchemaColumn ModifiedByColumn { get; set; }

		public Guid PrimaryColumnUId => PrimaryColumn?.UId ?? Guid.Empty;

		public Guid PrimaryDisplayColumnUId => PrimaryDisplayColumn?.UId ?? Guid.Empty;

		public Guid HierarchyColumnUId => HierarchyColumn?.UId ?? Guid.Empty;

		/// <summary>
		/// Unique identifier of the parent schema; <see cref="BaseSchemaUId"/> for a root schema.
		/// </summary>
		public Guid ParentSchemaUId {
			get {
				return _parentSchemaUId;
			}
			set {
				if (_parentSchemaUId != value) {
					_parentSchemaUId = value;
					_parentSchema = null;
				}
			}
		}

		/// <summary>
		/// Parent schema, found by <see cref="ParentSchemaUId"/> in the schema's manager; null for a
		/// root schema or when the manager does not know the parent.
		/// </summary>
		public EntitySchema ParentSchema {
			get {
				if (_parentSchema == null && _parentSchemaUId != BaseSchemaUId && _entitySchemaManager != null) {
					_parentSchema = _entitySchemaManager.FindInstanceByUId(_parentSchemaUId);
				}
				return _parentSchema;
			}
			set {
				_parentSchema = value;
				_parentSchemaUId = value == null ? BaseSchemaUId : value.UId;
			}
		}

		public EntitySchemaDBInheritanceType DBInheritanceType { get; set; }

		public EntitySchemaKind Kind { get; set; }

		/// <summary>
		/// Whether the schema reads a database view instead of a table.
		/// </summary>
		public bool IsDBView { get; set; }

		/// <summary>
		/// Whether the schema has no table of its own. Schema classes marked with
		/// <see cref="IsVirtualAttribute"/> are virtual.
		/// </summary>
		public bool IsVirtual { get; set; }

		public bool IsTrackChangesInDB { get; set; }

		public bool UseDenyRecordRights { get; set; }

		public bool AdministratedByRecords { get; set; }

		public bool AdministratedByOperations { get; set; }

		public bool AdministratedByColumns { get; set; }

		public bool UseMasterRecordRights { get; set; }

		public string MasterRecordSchemaName { get; set; }

		/// <summary>
		/// Name of the schema that keeps the record rights; when empty the rights schema is named
		/// after this schema.
		/// </summary>
		public string RightSchemaName { get; set; }

		public bool UseRecordDeactivation { get; set; }

		/// <summary>
		/// Whether any column of the schema keeps values per culture.
		/// </summary>
		public bool IsLocalizable {
			get {
				return _columns.Any(column => column.IsLocalizable);
			}
		}

		/// <summary>
		/// Name of the schema that keeps the localized column values.
		/// </summary>
		public string LocalizationSchemaName {
			get {
				return Name.StartsWith("Sys", StringComparison.Ordinal) ? Name + "Lcz" : "Sys" + Name + "Lcz";
			}
		}

		#endregion

		#region Methods: Private

		private EntitySchemaColumn FindCopiedColumn(EntitySchemaColumn sourceColumn) {
			return sourceColumn == null ? null : _columns.FindByUId(sourceColumn.UId);
		}

		private static EntitySchemaColumn FindColumn(EntitySchema schema, string name) {
			return schema.Columns.FindByName(name) ?? schema.Columns.FindByColumnValueName(name);
		}

		/// <summary>
		/// Finds the schema of a back reference path part "[SchemaName:ColumnName:PrimaryColumn]".
		/// </summary>
		private EntitySchema FindBackReferenceSchema(string pathPart) {
			string[] parts = pathPart.Trim('[', ']').Split(':');
			return _entitySchemaManager.FindInstanceByName(parts[0]);
		}

		/// <summary>
		/// Walks the path: every part but the last must be a lookup column (or a back reference),
		/// whose reference schema holds the next part.
		/// </summary>
		private EntitySchemaColumn FindColumnByPathParts(IList<string> parts, IList<EntitySchemaColumn> walkedColumns) {
			EntitySchema schema = this;
			for (int i = 0; i < parts.Count; i++) {
				string part = parts[i];
				if (part.StartsWith("[", StringComparison.Ordinal)) {
					schema = FindBackReferenceSchema(part);
					if (schema == null) {
						return null;
					}
					continue;
				}
				EntitySchemaColumn column = FindColumn(schema, part);
				if (column == null) {
					return null;
				}
				walkedColumns?.Add(column);
				if (i == parts.Count - 1) {
					return column;
				}
				if (!column.IsLookupType) {
					return null;
				}
				schema = column.ReferenceSchema;
				if (schema == null) {
					return null;
				}
			}
			return null;
		}

		private static IList<string> SplitPath(string path) {
			var parts = new List<string>();
			int start = 0;
			int depth = 0;
			for (int i = 0; i < path.Length; i++) {
				char c = path[i];
				if (c == '[') {
					depth++;
				} else if (c == ']') {
					depth--;
				} else if (c == PathSeparator && depth == 0) {
					parts.Add(path.Substring(start, i - start));
					start = i + 1;
				}
			}
			parts.Add(path.Substring(start));
			return parts;
		}

		#endregion

		#region Methods: Protected

		protected virtual void InitializeProperties() {
			IsVirtual = GetType().IsDefined(typeof(IsVirtualAttribute), false);
		}

		protected virtual void InitializePrimaryColumn() {
		}

		protected virtual void InitializePrimaryDisplayColumn() {
		}

		protected virtual void InitializePrimaryImageColumn() {
		}

		protected virtual void InitializeHierarchyColumn() {
		}

		protected virtual void InitializeCreatedOnColumn() {
		}

		protected virtual void InitializeCreatedByColumn() {
		}

		protected virtual void InitializeModifiedOnColumn() {
		}

		protected virtual void InitializeModifiedByColumn() {
		}

		protected virtual void InitializeColumns() {
		}

		protected virtual void InitializeIndexes() {
		}

		/// <summary>
		/// Reads the settings and the columns of the schema that <see cref="WriteMetaData"/> writes; the key
		/// columns are found among the columns read once all of them are read.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case ParentSchemaUIdMetaName:
					ParentSchemaUId = reader.GetGuidValue();
					break;
				case IsVirtualMetaName:
					IsVirtual = reader.GetBoolValue();
					break;
				case IsDBViewMetaName:
					IsDBView = reader.GetBoolValue();
					break;
				case IsTrackChangesInDBMetaName:
					IsTrackChangesInDB = reader.GetBoolValue();
					break;
				case AdministratedByRecordsMetaName:
					AdministratedByRecords = reader.GetBoolValue();
					break;
				case AdministratedByOperationsMetaName:
					AdministratedByOperations = reader.GetBoolValue();
					break;
				case AdministratedByColumnsMetaName:
					AdministratedByColumns = reader.GetBoolValue();
					break;
				case UseMasterRecordRightsMetaName:
					UseMasterRecordRights = reader.GetBoolValue();
					break;
				case MasterRecordSchemaNameMetaName:
					MasterRecordSchemaName = reader.GetStringValue();
					break;
				case UseRecordDeactivationMetaName:
					UseRecordDeactivation = reader.GetBoolValue();
					break;
				case ColumnsMetaName:
					reader.ReadInto();
					while (reader.ReadNextCollectionItem()) {
						reader.ReadInto();
						var column = new EntitySchemaColumn();
						column.ReadMetaData(reader);
						Columns.Add(column);
						reader.ReadOut();
					}
					reader.ReadOut();
					break;
				case PrimaryColumnUIdMetaName:
					_primaryColumnUIdToRead = reader.GetGuidValue();
					break;
				case PrimaryDisplayColumnUIdMetaName:
					_primaryDisplayColumnUIdToRead = reader.GetGuidValue();
					break;
				case HierarchyColumnUIdMetaName:
					_hierarchyColumnUIdToRead = reader.GetGuidValue();
					break;
			}
		}

		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
			if (_primaryColumnUIdToRead != Guid.Empty) {
				PrimaryColumn = Columns.FindByUId(_primaryColumnUIdToRead);
			}
			if (_primaryDisplayColumnUIdToRead != Guid.Empty) {
				PrimaryDisplayColumn = Columns.FindByUId(_primaryDisplayColumnUIdToRead);
			}
			if (_hierarchyColumnUIdToRead != Guid.Empty) {
				HierarchyColumn = Columns.FindByUId(_hierarchyColumnUIdToRead);
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the schema that keeps the localized column values of this schema's records
		/// (<see cref="LocalizationSchemaName"/>); null when its manager has none.
		/// </summary>
		public EntitySchema GetLocalizationSchema() {
			return EntitySchemaManager?.FindInstanceByName(LocalizationSchemaName);
		}

		/// <summary>
		/// Returns the schema that keeps the changes of this schema's records tracked in the database
		/// (named as <see cref="LocalizationSchemaName"/> with "Log" in place of "Lcz"); null when its
		/// manager has none.
		/// </summary>
		public EntitySchema GetTrackChangesInDBSchema() {
			string localizationSchemaName = LocalizationSchemaName;
			string name = localizationSchemaName.Substring(0, localizationSchemaName.Length - 3) + "Log";
			return EntitySchemaManager?.FindInstanceByName(name);
		}

		/// <summary>
		/// Creates an entity of the schema. Generated schema classes return their own entity class.
		/// </summary>
		public virtual Entity CreateEntity(UserConnection userConnection) {
			return new Entity(userConnection) {
				Schema = this
			};
		}

		/// <summary>
		/// Writes the settings of the schema, its columns (each as <see cref="EntitySchemaColumn.WriteMetaData"/>
		/// writes it) and the identifiers of its key columns.
		/// </summary>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(ParentSchemaUIdMetaName, ParentSchemaUId, Guid.Empty);
			writer.WriteValue(IsVirtualMetaName, IsVirtual, false);
			writer.WriteValue(IsDBViewMetaName, IsDBView, false);
			writer.WriteValue(IsTrackChangesInDBMetaName, IsTrackChangesInDB, false);
			writer.WriteValue(AdministratedByRecordsMetaName, AdministratedByRecords, false);
			writer.WriteValue(AdministratedByOperationsMetaName, AdministratedByOperations, false);
			writer.WriteValue(AdministratedByColumnsMetaName, AdministratedByColumns, false);
			writer.WriteValue(UseMasterRecordRightsMetaName, UseMasterRecordRights, false);
			writer.WriteValue(MasterRecordSchemaNameMetaName, MasterRecordSchemaName, null);
			writer.WriteValue(UseRecordDeactivationMetaName, UseRecordDeactivation, false);
			if (Columns.Count > 0) {
				writer.WriteStartCollection(ColumnsMetaName);
				foreach (EntitySchemaColumn column in Columns) {
					writer.WriteStartObject();
					column.WriteMetaData(writer);
					writer.WriteFinishObject();
				}
				writer.WriteFinishCollection();
			}
			writer.WriteValue(PrimaryColumnUIdMetaName, PrimaryColumnUId, Guid.Empty);
			writer.WriteValue(PrimaryDisplayColumnUIdMetaName, PrimaryDisplayColumnUId, Guid.Empty);
			writer.WriteValue(HierarchyColumnUIdMetaName, HierarchyColumn?.UId ?? Guid.Empty, Guid.Empty);
		}

		public override object Clone() {
			return new EntitySchema(this);
		}

		/// <summary>
		/// Creates a copy that shares the columns and indexes of this schema.
		/// </summary>
		public virtual EntitySchema CloneShallow() {
			return new EntitySchema(this, true);
		}

		/// <summary>
		/// Initializes the localizable values of the schema and of its columns; the columns take
		/// their resources from the group "{resourceGroupName}.Columns.{ColumnName}".
		/// </summary>
		public override void InitializeLocalizableValues(string resourceManagerName, string resourceGroupName) {
			base.InitializeLocalizableValues(resourceManagerName, resourceGroupName);
			string columnsGroupName = string.IsNullOrEmpty(resourceGroupName)
				? "Columns"
				: resourceGroupName + ".Columns";
			_columns.InitializeLocalizableValues(Storage, resourceManagerName, columnsGroupName);
		}

		/// <summary>
		/// Takes the given schema as parent schema.
		/// </summary>
		public bool AssignParentSchema(EntitySchema parentSchema) {
			ParentSchema = parentSchema;
			return true;
		}

		/// <summary>
		/// Adds a column of the given data value type with a unique name made from the type name.
		/// </summary>
		public EntitySchemaColumn AddColumn(string dataValueTypeName) {
			DataValueType dataValueType = DataValueTypeManager.GetInstanceByName(dataValueTypeName);
			var column = new EntitySchemaColumn(this, dataValueType) {
				UId = Guid.NewGuid(),
				Name = _columns.GenerateItemUniqueName(dataValueTypeName)
			};
			_columns.Add(column);
			return column;
		}

		/// <summary>
		/// Adds a column of the given data value type with the given name.
		/// </summary>
		public EntitySchemaColumn AddColumn(string dataValueTypeName, string name) {
			EntitySchemaColumn column = AddColumn(dataValueTypeName);
			column.Name = name;
			return column;
		}

		/// <summary>
		/// Finds a column by its path of column names from this schema, e.g. "Account.Name": each part
		/// but the last is a lookup column. A part may also be a column value name ("AccountId").
		/// Returns null when the path does not lead to a column.
		/// </summary>
		public EntitySchemaColumn FindSchemaColumnByPath(string path) {
			if (string.IsNullOrEmpty(path)) {
				return null;
			}
			return FindColumnByPathParts(SplitPath(path), null);
		}

		/// <summary>
		/// Returns the column at the given path.
		/// </summary>
		/// <exception cref="ItemNotFoundException">The path does not lead to a column.</exception>
		public EntitySchemaColumn GetSchemaColumnByPath(string path) {
			EntitySchemaColumn column = FindSchemaColumnByPath(path);
			if (column == null) {
				throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
					"EntitySchema.Exception.ColumnNotFoundByPath"), path, Name);
			}
			return column;
		}

		/// <summary>
		/// Finds a column by its meta path: the column unique identifiers joined by dots.
		/// </summary>
		public EntitySchemaColumn FindSchemaColumnByMetaPath(string metaPath) {
			if (string.IsNullOrEmpty(metaPath)) {
				return null;
			}
			EntitySchema schema = this;
			EntitySchemaColumn column = null;
			foreach (string part in metaPath.Split(PathSeparator)) {
				if (schema == null) {
					return null;
				}
				Guid uid;
				if (!Guid.TryParse(part, out uid)) {
					return null;
				}
				column = schema.Columns.FindByUId(uid);
				if (column == null) {
					return null;
				}
				schema = column.IsLookupType ? column.ReferenceSchema : null;
			}
			return column;
		}

		public EntitySchemaColumn GetSchemaColumnByMetaPath(string metaPath) {
			EntitySchemaColumn column = FindSchemaColumnByMetaPath(metaPath);
			if (column == null) {
				throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
					"EntitySchema.Exception.ColumnNotFoundByMetaPath"), metaPath, Name);
			}
			return column;
		}

		/// <summary>
		/// Turns a meta path into the path of column names; null when the meta path leads to no column.
		/// </summary>
		public string FindSchemaColumnPathByMetaPath(string metaPath) {
			return FindSchemaColumnByMetaPath(metaPath) == null ? null : GetSchemaColumnPathByMetaPath(metaPath);
		}

		/// <summary>
		/// Turns a meta path into the path of column names.
		/// </summary>
		public string GetSchemaColumnPathByMetaPath(string metaPath) {
			var names = new List<string>();
			EntitySchema schema = this;
			foreach (string part in metaPath.Split(PathSeparator)) {
				EntitySchemaColumn column = schema?.Columns.FindByUId(new Guid(part));
				if (column == null) {
					throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
						"EntitySchema.Exception.ColumnNotFoundByMetaPath"), metaPath, Name);
				}
				names.Add(column.Name);
				schema = column.IsLookupType ? column.ReferenceSchema : null;
			}
			return string.Join(PathSeparator.ToString(), names);
		}

		/// <summary>
		/// Turns a path of column names into the meta path of column unique identifiers.
		/// </summary>
		public string GetSchemaColumnMetaPathByPath(string path) {
			var columns = new List<EntitySchemaColumn>();
			if (FindColumnByPathParts(SplitPath(path), columns) == null) {
				throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
					"EntitySchema.Exception.ColumnNotFoundByPath"), path, Name);
			}
			return string.Join(PathSeparator.ToString(), columns.Select(column => column.UId.ToString()));
		}

		/// <summary>
		/// Returns the captions of the columns along the path, joined by the separator.
		/// </summary>
		public string GetSchemaColumnFullCaptionByPath(string path, string separator = ".") {
			var columns = new List<EntitySchemaColumn>();
			if (FindColumnByPathParts(SplitPath(path), columns) == null) {
				throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
					"EntitySchema.Exception.ColumnNotFoundByPath"), path, Name);
			}
			return string.Join(separator, columns.Select(column => string.IsNullOrEmpty(column.Caption?.Value)
				? column.Name
				: column.Caption.Value));
		}

		public string GetPrimaryColumnName() {
			return PrimaryColumn?.Name;
		}

		/// <summary>
		/// Name of the primary column in the schema's table.
		/// </summary>
		public string GetDBPrimaryColumnName() {
			return PrimaryColumn?.ColumnValueName;
		}

		public EntitySchemaColumn GetPrimaryDisplayColumn() {
			return PrimaryDisplayColumn;
		}

		public string GetPrimaryDisplayColumnName() {
			return PrimaryDisplayColumn?.Name;
		}

		/// <summary>
		/// Creates a select of all columns of the schema; the map gives, for each column value name,
		/// the name of its select column.
		/// </summary>
		public Select CreateSelect(UserConnection userConnection, bool useDisplayValues,
				out EntitySchemaColumnMap columnMap) {
			var esq = new EntitySchemaQuery(this) {
				IgnoreDisplayValues = !useDisplayValues
			};
			esq.AddAllSchemaColumns();
			Select select = esq.GetSelectQuery(userConnection);
			columnMap = esq.GetColumnMap();
			return select;
		}

		#endregion

	}

	#endregion

}
