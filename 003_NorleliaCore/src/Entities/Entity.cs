namespace Norlelia.Core.Entities
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Threading.Tasks;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;

	#region Class: Entity

	/// <summary>
	/// Record of an entity schema: keeps the column values of one row of the schema's table and
	/// reads, inserts, updates and deletes that row.
	/// </summary>
	[Serializable]
	public class Entity : IEntity, ICloneable
	{

		#region Fields: Private

		[NonSerialized]
		private UserConnection _userConnection;
		private EntitySchema _schema;
		private string _schemaName;
		private EntityColumnValueCollection _columnValues = new EntityColumnValueCollection();
		private LookupColumnEntityDictionary _lookupColumnEntities;
		private EntityValidationMessageCollection _validationMessages;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Creates an entity whose schema is found by <see cref="SchemaName"/> or set through
		/// <see cref="Schema"/>.
		/// </summary>
		public Entity(UserConnection userConnection) {
			_userConnection = userConnection;
			StoringState = StoringObjectState.New;
		}

		/// <summary>
		/// Creates a copy of the source entity: the same schema and copies of its column values.
		/// </summary>
		public Entity(Entity source) {
			_userConnection = source._userConnection;
			_schema = source._schema;
			_schemaName = source._schemaName;
			EntitySchemaManagerName = source.EntitySchemaManagerName;
			foreach (EntityColumnValue columnValue in source._columnValues) {
				_columnValues.Add(new EntityColumnValue(columnValue));
			}
			StoringState = source.StoringState;
			UseAdminRights = source.UseAdminRights;
			UseDefRights = source.UseDefRights;
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Manager that finds the schema by <see cref="SchemaName"/>.
		/// </summary>
		protected virtual EntitySchemaManager EntitySchemaManager {
			get {
				if (_schema != null) {
					return _schema.EntitySchemaManager;
				}
				return string.IsNullOrEmpty(EntitySchemaManagerName)
					? UserConnection.EntitySchemaManager
					: (EntitySchemaManager)UserConnection.GetSchemaManager(EntitySchemaManagerName);
			}
		}

		#endregion

		#region Properties: Public

		public UserConnection UserConnection {
			get {
				return _userConnection;
			}
		}

		/// <summary>
		/// Name of the schema manager that finds the schema by <see cref="SchemaName"/>; the user
		/// connection's entity schema manager when not set.
		/// </summary>
		public string EntitySchemaManagerName { get; set; }

		/// <summary>
		/// Name of the entity schema. Generated entity classes set it in their constructors.
		/// </summary>
		public string SchemaName {
			get {
				return _schema != null ? _schema.Name : _schemaName;
			}
			set {
				_schemaName = value;
				if (_schema != null && _schema.Name != value) {
					_schema = null;
				}
			}
		}

		/// <summary>
		/// Entity schema; found by <see cref="SchemaName"/> on first read when not set.
		/// </summary>
		public EntitySchema Schema {
			get {
				if (_schema == null && !string.IsNullOrEmpty(_schemaName)) {
					_schema = EntitySchemaManager.GetInstanceByName(_schemaName);
				}
				return _schema;
			}
			set {
				_schema = value;
				_schemaName = value?.Name;
			}
		}

		public EntityColumnValueCollection ColumnValues {
			get {
				return _columnValues;
			}
		}

		public LookupColumnEntityDictionary LookupColumnEntities {
			get {
				return _lookupColumnEntities ??
					(_lookupColumnEntities = new LookupColumnEntityDictionary(UserConnection, Schema));
			}
		}

		public EntityValidationMessageCollection ValidationMessages {
			get {
				return _validationMessages ?? (_validationMessages = new EntityValidationMessageCollection());
			}
		}

		/// <summary>
		/// Storing state: new until inserted, not changed after load or save, changed after a
		/// column value has changed, deleted after delete.
		/// </summary>
		public StoringObjectState StoringState { get; set; }

		public bool UseAdminRights { get; set; }

		public bool UseDefRights { get; set; }

		/// <summary>
		/// Process that runs the entity's events; the process engine keeps its state on it.
		/// </summary>
		public object Process { get; set; }

		/// <summary>
		/// Value of the schema's primary column.
		/// </summary>
		public Guid PrimaryColumnValue {
			get {
				return GetTypedColumnValue<Guid>(Schema.PrimaryColumn.ColumnValueName);
			}
			set {
				SetColumnValue(Schema.PrimaryColumn.ColumnValueName, value);
			}
		}

		/// <summary>
		/// Value of the schema's primary display column.
		/// </summary>
		public string PrimaryDisplayColumnValue {
			get {
				EntitySchemaColumn column = Schema.PrimaryDisplayColumn;
				return column == null ? null : Convert.ToString(GetColumnValue(column.ColumnValueName));
			}
			set {
				EntitySchemaColumn column = Schema.PrimaryDisplayColumn;
				if (column != null) {
					SetColumnValue(column.ColumnValueName, value);
				}
			}
		}

		/// <summary>
		/// Value of the schema's hierarchy column.
		/// </summary>
		public Guid HierarchyColumnValue {
			get {
				EntitySchemaColumn column = Schema.HierarchyColumn;
				return column == null ? Guid.Empty : GetTypedColumnValue<Guid>(column.ColumnValueName);
			}
			set {
				EntitySchemaColumn column = Schema.HierarchyColumn;
				if (column != null) {
					SetColumnValue(column.ColumnValueName, value);
				}
			}
		}

		#endregion

		#region Events: Public

		public event EventHandler<EntityBeforeEventArgs> Saving;
		public event EventHandler<EntityAfterEventArgs> Saved;
		public event EventHandler<EntityBeforeEventArgs> Inserting;
		public event EventHandler<EntityAfterEventArgs> Inserted;
		public event EventHandler<EntityBeforeEventArgs> Updating;
		public event EventHandler<EntityAfterEventArgs> Updated;
		public event EventHandler<EntityBeforeEventArgs> Deleting;
		public event EventHandler<EntityAfterEventArgs> Deleted;
		public event EventHandler<EntityAfterLoadEventArgs> Loaded;
		public event EventHandler<EntityColumnAfterEventArgs> ColumnValueChanged;

		#endregion

		#region Methods: Private

		private static bool GetIsEmptyValue(object value) {
			return value == null || value == DBNull.Value || (value is Guid && (Guid)value == Guid.Empty);
		}

		/// <summary>
		/// Converts a value to the given type: DB nulls become null, Guids are parsed from text,
		/// enumerations and convertible values are changed by <see cref="Convert"/>.
		/// </summary>
		internal static object ConvertValue(object value, Type type) {
			if (value == null || value == DBNull.Value) {
				return null;
			}
			if (type == null || type == typeof(object) || type.IsInstanceOfType(value)) {
				return value;
			}
			Type targetType = Nullable.GetUnderlyingType(type) ?? type;
			if (targetType.IsInstanceOfType(value)) {
				return value;
			}
			if (targetType == typeof(Guid)) {
				return value is byte[] ? new Guid((byte[])value) : new Guid(value.ToString());
			}
			if (targetType.IsEnum) {
				return value is string ? Enum.Parse(targetType, (string)value) : Enum.ToObject(targetType, value);
			}
			if (targetType == typeof(string)) {
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			if (targetType == typeof(DateTime) && value is DateTimeOffset) {
				return ((DateTimeOffset)value).DateTime;
			}
			if (targetType == typeof(TimeSpan) && value is DateTime) {
				return ((DateTime)value).TimeOfDay;
			}
			if (value is IConvertible) {
				return Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
			}
			return value;
		}

		private EntitySchemaColumn FindSchemaColumnByValueName(string valueName) {
			EntitySchema schema = Schema;
			if (schema == null) {
				return null;
			}
			return schema.Columns.FindByName(valueName) ?? schema.Columns.FindByColumnValueName(valueName) ??
				schema.Columns.FirstOrDefault(column => column.IsLookupType && column.DisplayColumnValueName == valueName);
		}

		/// <summary>
		/// Returns the column value with the given name, creating it for a schema column. A lookup
		/// column's name stands for its value name (e.g. "Account" for "AccountId").
		/// </summary>
		private EntityColumnValue FindOrCreateColumnValue(string valueName) {
			EntityColumnValue columnValue = _columnValues.FindByName(valueName);
			if (columnValue != null) {
				return columnValue;
			}
			EntitySchemaColumn column = FindSchemaColumnByValueName(valueName);
			if (column == null) {
				return null;
			}
			string name = column.ColumnValueName;
			if (column.IsLookupType && valueName != column.Name && valueName == column.DisplayColumnValueName && valueName != name) {
				name = valueName;
			}
			columnValue = _columnValues.FindByName(name);
			if (columnValue == null) {
				columnValue = new EntityColumnValue(name, column);
				_columnValues.Add(columnValue);
			}
			return columnValue;
		}

		private object GetValueOfType(EntityColumnValue columnValue) {
			if (columnValue == null) {
				return null;
			}
			EntitySchemaColumn column = columnValue.Column;
			if (column == null || columnValue.Name != column.ColumnValueName || column.DataValueType == null) {
				return columnValue.Value;
			}
			return ConvertValue(columnValue.Value, column.DataValueType.ValueType);
		}

		private EntitySchemaQuery CreateFetchQuery(IEnumerable<EntitySchemaColumn> columnsToFetch,
				bool useDisplayValues) {
			var esq = new EntitySchemaQuery(Schema) {
				UseAdminRights = UseAdminRights,
				IgnoreDisplayValues = !useDisplayValues
			};
			if (columnsToFetch == null) {
				esq.AddAllSchemaColumns();
			} else {
				esq.AddColumn(Schema.PrimaryColumn.Name);
				foreach (EntitySchemaColumn column in columnsToFetch) {
					if (!esq.Columns.ExistsByPath(column.Name)) {
						esq.AddColumn(column.Name);
					}
				}
			}
			return esq;
		}

		private bool FetchFromDB(EntitySchemaQuery esq) {
			_lookupColumnEntities = null;
			return esq.LoadEntity(UserConnection, this);
		}

		private IEnumerable<EntityColumnValue> GetStoredColumnValues(bool changedOnly) {
			foreach (EntityColumnValue columnValue in _columnValues) {
				EntitySchemaColumn column = columnValue.Column;
				if (column == null || column.IsVirtual || columnValue.Name != column.ColumnValueName ||
						!columnValue.IsLoaded || !ReferenceEquals(Schema.Columns.FindByUId(column.UId), column)) {
					continue;
				}
				if (changedOnly && !columnValue.IsChanged) {
					continue;
				}
				yield return columnValue;
			}
		}

		private QueryParameter CreateColumnParameter(EntityColumnValue columnValue) {
			EntitySchemaColumn column = columnValue.Column;
			object value = GetValueOfType(columnValue);
			if (column.IsLookupType && GetIsEmptyValue(value)) {
				value = null;
			}
			return new QueryParameter(columnValue.Name, value, column.DataValueType);
		}

		private EntityColumnValueCollection CopyColumnValues(IEnumerable<EntityColumnValue> columnValues) {
			var result = new EntityColumnValueCollection();
			foreach (EntityColumnValue columnValue in columnValues) {
				result.Add(new EntityColumnValue(columnValue));
			}
			return result;
		}

		private void AcceptChanges() {
			foreach (EntityColumnValue columnValue in _columnValues) {
				columnValue.AcceptChanges();
			}
			StoringState = StoringObjectState.NotChanged;
		}

		#endregion

		#region Methods: Protected

		protected virtual void OnSaving(EntityBeforeEventArgs e) {
			Saving?.Invoke(this, e);
		}

		protected virtual void OnSaved(EntityAfterEventArgs e) {
			Saved?.Invoke(this, e);
		}

		protected virtual void OnInserting(EntityBeforeEventArgs e) {
			Inserting?.Invoke(this, e);
		}

		protected virtual void OnInserted(EntityAfterEventArgs e) {
			Inserted?.Invoke(this, e);
		}

		protected virtual void OnUpdating(EntityBeforeEventArgs e) {
			Updating?.Invoke(this, e);
		}

		protected virtual void OnUpdated(EntityAfterEventArgs e) {
			Updated?.Invoke(this, e);
		}

		protected virtual void OnDeleting(EntityBeforeEventArgs e) {
			Deleting?.Invoke(this, e);
		}

		protected virtual void OnDeleted(EntityAfterEventArgs e) {
			Deleted?.Invoke(this, e);
		}

		protected virtual void OnLoaded(EntityAfterLoadEventArgs e) {
			Loaded?.Invoke(this, e);
		}

		protected virtual void OnColumnValueChanged(EntityColumnAfterEventArgs e) {
			ColumnValueChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Checks that every required column has a value; adds a message for each one that has
		/// none. Returns whether all required columns have values.
		/// </summary>
		protected virtual bool ValidateRequiredColumns() {
			bool result = true;
			foreach (EntitySchemaColumn column in Schema.Columns) {
				if (column.RequirementType == EntitySchemaColumnRequirementType.None || column.IsVirtual) {
					continue;
				}
				object value = GetColumnValue(column.ColumnValueName);
				if (GetIsEmptyValue(value) || (value is string && ((string)value).Length == 0)) {
					ValidationMessages.Add(new EntityValidationMessage {
						Text = string.Format(new LocalizableString("Norlelia.Core",
							"Entity.Exception.RequiredColumnValueIsEmpty").ToString(), column.Name),
						MassageType = MessageType.Error,
						Column = column
					});
					result = false;
				}
			}
			return result;
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Raises <see cref="Loaded"/> for the row of the reader the entity was loaded from.
		/// </summary>
		internal void RaiseLoaded(IDataReader dataReader) {
			OnLoaded(new EntityAfterLoadEventArgs(dataReader));
		}

		/// <summary>
		/// Sets a value as loaded from storage, under the given name, for the given column.
		/// </summary>
		internal void SetLoadedColumnValue(string valueName, EntitySchemaColumn column, object value) {
			EntityColumnValue columnValue = _columnValues.FindByName(valueName);
			if (columnValue == null) {
				columnValue = new EntityColumnValue(valueName, column);
				_columnValues.Add(columnValue);
			}
			if (column != null && column.DataValueType != null && valueName == column.ColumnValueName) {
				value = ConvertValue(value, column.DataValueType.ValueType);
			} else if (value == DBNull.Value) {
				value = null;
			}
			columnValue.SetLoadedValue(value);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the value of the column value with the given name, or null when it is not set.
		/// </summary>
		public object GetColumnValue(string valueName) {
			EntityColumnValue columnValue = _columnValues.FindByName(valueName);
			if (columnValue == null) {
				EntitySchemaColumn column = FindSchemaColumnByValueName(valueName);
				if (column != null && column.Name == valueName) {
					columnValue = _columnValues.FindByName(column.ColumnValueName);
				}
			}
			return GetValueOfType(columnValue);
		}

		public object GetColumnValue(EntitySchemaColumn column) {
			return GetColumnValue(column.ColumnValueName);
		}

		/// <summary>
		/// Returns the value converted to <typeparamref name="TResult"/>; the default value of the
		/// type when the value is not set.
		/// </summary>
		public TResult GetTypedColumnValue<TResult>(string valueName) {
			object value = GetColumnValue(valueName);
			return value == null ? default(TResult) : (TResult)ConvertValue(value, typeof(TResult));
		}

		public TResult GetTypedColumnValue<TResult>(EntitySchemaColumn column) {
			return GetTypedColumnValue<TResult>(column.ColumnValueName);
		}

		/// <summary>
		/// Returns the value the column had when it was loaded.
		/// </summary>
		public object GetColumnOldValue(string valueName) {
			EntityColumnValue columnValue = _columnValues.FindByName(valueName);
			return columnValue?.OldValue;
		}

		public TResult GetTypedOldColumnValue<TResult>(string valueName) {
			object value = GetColumnOldValue(valueName);
			return value == null ? default(TResult) : (TResult)ConvertValue(value, typeof(TResult));
		}

		public TResult GetTypedOldColumnValue<TResult>(EntitySchemaColumn column) {
			return GetTypedOldColumnValue<TResult>(column.ColumnValueName);
		}

		/// <summary>
		/// Returns the display value of a column: the referenced record's display value for a
		/// lookup column, the value as text otherwise.
		/// </summary>
		public string GetColumnDisplayValue(EntitySchemaColumn column) {
			object value = GetColumnValue(column.IsLookupType ? column.DisplayColumnValueName : column.ColumnValueName);
			return value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Sets the value of a column value. Returns whether the value changed.
		/// </summary>
		/// <exception cref="ItemNotFoundException">Neither the entity nor its schema has a column
		/// value with that name.</exception>
		public bool SetColumnValue(string valueName, object value) {
			EntityColumnValue columnValue = FindOrCreateColumnValue(valueName);
			if (columnValue == null) {
				throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
					"Entity.Exception.ColumnValueByNameNotFound"), valueName);
			}
			EntitySchemaColumn column = columnValue.Column;
			if (value == DBNull.Value) {
				value = null;
			}
			if (column != null && column.DataValueType != null && columnValue.Name == column.ColumnValueName) {
				value = ConvertValue(value, column.DataValueType.ValueType);
			}
			object oldValue = columnValue.Value;
			if (!columnValue.SetChangedValue(value)) {
				return false;
			}
			if (StoringState == StoringObjectState.NotChanged) {
				StoringState = StoringObjectState.Changed;
			}
			OnColumnValueChanged(new EntityColumnAfterEventArgs(columnValue.Name, oldValue, value));
			return true;
		}

		public bool SetColumnValue(EntitySchemaColumn column, object value) {
			return SetColumnValue(column.ColumnValueName, value);
		}

		/// <summary>
		/// Sets the value and the display value of a lookup column.
		/// </summary>
		public void SetColumnBothValues(EntitySchemaColumn column, object value, object displayValue) {
			SetColumnValue(column.ColumnValueName, value);
			if (column.IsLookupType) {
				SetColumnValue(column.DisplayColumnValueName, displayValue);
			}
		}

		/// <summary>
		/// Sets the value of a binary column from the bytes of the stream.
		/// </summary>
		public void SetStreamValue(string valueName, Stream value) {
			if (value == null) {
				SetColumnValue(valueName, null);
				return;
			}
			using (var memoryStream = new MemoryStream()) {
				// The whole stream is stored, also when it was just written and stands at its end.
				if (value.CanSeek) {
					value.Position = 0;
				}
				value.CopyTo(memoryStream);
				SetColumnValue(valueName, memoryStream.ToArray());
			}
		}

		/// <summary>
		/// Returns the value of a binary column as a stream; null when the value is not set.
		/// </summary>
		public Stream GetStreamValue(string valueName) {
			byte[] bytes = GetBytesValue(valueName);
			return bytes == null ? null : new MemoryStream(bytes, false);
		}

		public void SetBytesValue(string valueName, byte[] value) {
			SetColumnValue(valueName, value);
		}

		public byte[] GetBytesValue(string valueName) {
			return GetColumnValue(valueName) as byte[];
		}

		public bool IsColumnValueLoaded(string valueName) {
			EntityColumnValue columnValue = _columnValues.FindByName(valueName);
			return columnValue != null && columnValue.IsLoaded;
		}

		public bool IsColumnValueLoaded(EntitySchemaColumn column) {
			return IsColumnValueLoaded(column.ColumnValueName);
		}

		public bool GetIsColumnValueLoaded(string valueName) {
			return IsColumnValueLoaded(valueName);
		}

		/// <summary>
		/// Returns the column values changed since the entity was loaded or saved.
		/// </summary>
		public IEnumerable<EntityColumnValue> GetChangedColumnValues() {
			return _columnValues.Where(columnValue => columnValue.IsChanged).ToList();
		}

		/// <summary>
		/// Sets the default value of each schema column that has one and no value yet.
		/// </summary>
		public void SetDefColumnValues() {
			foreach (EntitySchemaColumn column in Schema.Columns) {
				if (!column.HasDefValue || IsColumnValueLoaded(column.ColumnValueName)) {
					continue;
				}
				object value = column.DefValue.Value;
				if (value != null) {
					SetColumnValue(column.ColumnValueName, value);
				}
			}
		}

		/// <summary>
		/// Loads the entity's row by primary column value.
		/// </summary>
		public bool FetchFromDB(object keyValue, bool useDisplayValues = true) {
			return FetchFromDB(Schema.PrimaryColumn, keyValue, useDisplayValues);
		}

		/// <summary>
		/// Loads only the primary column of the row with the given primary column value.
		/// </summary>
		public bool FetchPrimaryColumnFromDB(object keyValue) {
			return FetchFromDB(Schema.PrimaryColumn, keyValue, new[] { Schema.PrimaryColumn }, false);
		}

		/// <summary>
		/// Loads the first row whose column has the given value.
		/// </summary>
		public bool FetchFromDB(string conditionColumnName, object conditionValue, bool useDisplayValues = true) {
			return FetchFromDB(Schema.GetSchemaColumnByPath(conditionColumnName), conditionValue, useDisplayValues);
		}

		public bool FetchFromDB(EntitySchemaColumn conditionColumn, object conditionValue, bool useDisplayValues) {
			EntitySchemaQuery esq = CreateFetchQuery(null, useDisplayValues);
			esq.Filters.Add(esq.CreateFilterWithParameters(FilterComparisonType.Equal, conditionColumn.Name,
				conditionValue));
			return FetchFromDB(esq);
		}

		public bool FetchFromDB(string conditionColumnName, object conditionValue, IEnumerable<string> columnNamesToFetch,
				bool useDisplayValues = true) {
			EntitySchemaQuery esq = CreateFetchQuery(columnNamesToFetch.Select(Schema.GetSchemaColumnByPath),
				useDisplayValues);
			esq.Filters.Add(esq.CreateFilterWithParameters(FilterComparisonType.Equal, conditionColumnName,
				conditionValue));
			return FetchFromDB(esq);
		}

		public bool FetchFromDB(EntitySchemaColumn conditionColumn, object conditionValue,
				IEnumerable<EntitySchemaColumn> columnsToFetch, bool useDisplayValues = true) {
			EntitySchemaQuery esq = CreateFetchQuery(columnsToFetch, useDisplayValues);
			esq.Filters.Add(esq.CreateFilterWithParameters(FilterComparisonType.Equal, conditionColumn.Name,
				conditionValue));
			return FetchFromDB(esq);
		}

		/// <summary>
		/// Loads the given columns of the row whose primary column value is already set.
		/// </summary>
		public bool FetchFromDB(IEnumerable<string> columnNamesToFetch, bool useDisplayValues) {
			Guid keyValue = PrimaryColumnValue;
			EntitySchemaQuery esq = CreateFetchQuery(columnNamesToFetch.Select(Schema.GetSchemaColumnByPath),
				useDisplayValues);
			esq.Filters.Add(esq.CreateFilterWithParameters(FilterComparisonType.Equal, Schema.PrimaryColumn.Name,
				keyValue));
			return FetchFromDB(esq);
		}

		/// <summary>
		/// Loads the first row that has all the given column values.
		/// </summary>
		public bool FetchFromDB(IDictionary<string, object> conditions, bool useDisplayValues = true) {
			EntitySchemaQuery esq = CreateFetchQuery(null, useDisplayValues);
			foreach (KeyValuePair<string, object> condition in conditions) {
				esq.Filters.Add(esq.CreateFilterWithParameters(FilterComparisonType.Equal, condition.Key,
					condition.Value));
			}
			return FetchFromDB(esq);
		}

		/// <summary>
		/// Loads only the primary and primary display columns of the row.
		/// </summary>
		public bool FetchPrimaryInfoFromDB(EntitySchemaColumn conditionColumn, object conditionValue) {
			var columns = new List<EntitySchemaColumn> { Schema.PrimaryColumn };
			if (Schema.PrimaryDisplayColumn != null) {
				columns.Add(Schema.PrimaryDisplayColumn);
			}
			return FetchFromDB(conditionColumn, conditionValue, columns, false);
		}

		/// <summary>
		/// Sets the column values from the current row of a reader: each entity value name of the
		/// map takes the reader column it names; names the reader has no column for are left as they
		/// are, and a null reader loads nothing.
		/// </summary>
		public void Load(IDataReader dataReader, EntitySchemaColumnMap columnMap) {
			if (dataReader == null) {
				return;
			}
			var fieldNames = new HashSet<string>(StringComparer.Ordinal);
			for (int i = 0; i < dataReader.FieldCount; i++) {
				fieldNames.Add(dataReader.GetName(i));
			}
			foreach (KeyValuePair<string, string> item in columnMap) {
				if (!fieldNames.Contains(item.Value)) {
					continue;
				}
				EntitySchemaColumn column = FindSchemaColumnByValueName(item.Key);
				SetLoadedColumnValue(item.Key, column, dataReader[item.Value]);
			}
			StoringState = StoringObjectState.NotChanged;
			OnLoaded(new EntityAfterLoadEventArgs(dataReader));
		}

		/// <summary>
		/// Sets the column values from the current row of a reader, each under the name of its reader
		/// column, without raising <see cref="Loaded"/>.
		/// </summary>
		public void LoadShallow(IDataReader dataReader) {
			for (int i = 0; i < dataReader.FieldCount; i++) {
				string name = dataReader.GetName(i);
				SetLoadedColumnValue(name, FindSchemaColumnByValueName(name), dataReader.GetValue(i));
			}
			StoringState = StoringObjectState.NotChanged;
		}

		/// <summary>
		/// Sets the column values from the current row of a reader, each under the name of its reader
		/// column.
		/// </summary>
		public void Load(IDataReader dataReader) {
			var columnMap = new EntitySchemaColumnMap();
			for (int i = 0; i < dataReader.FieldCount; i++) {
				string name = dataReader.GetName(i);
				columnMap[name] = name;
			}
			Load(dataReader, columnMap);
		}

		/// <summary>
		/// Inserts a new entity or updates a changed one.
		/// </summary>
		public virtual bool Save(bool validateRequired = true, bool setColumnDefValue = true) {
			bool isNew = StoringState == StoringObjectState.New;
			if (isNew && setColumnDefValue) {
				SetDefColumnValues();
			}
			var e = new EntityBeforeEventArgs { KeyValue = PrimaryColumnValue, IsNew = isNew };
			OnSaving(e);
			if (e.Cancel) {
				return false;
			}
			EntityColumnValueCollection changedValues = CopyColumnValues(GetStoredColumnValues(!isNew));
			bool result = isNew ? InsertToDB(false, validateRequired) : UpdateInDB(validateRequired);
			if (result) {
				OnSaved(new EntityAfterEventArgs(changedValues) { KeyValue = PrimaryColumnValue });
			}
			return result;
		}

		/// <summary>
		/// Inserts the entity's row with all set column values.
		/// </summary>
		public virtual bool InsertToDB(bool skipLookupColumnValues = false, bool validateRequired = true) {
			if (validateRequired && !ValidateRequiredColumns()) {
				throw new InvalidObjectStateException(ValidationMessages.ToString());
			}
			var e = new EntityBeforeEventArgs { KeyValue = PrimaryColumnValue, IsNew = true };
			OnInserting(e);
			if (e.Cancel) {
				return false;
			}
			if (PrimaryColumnValue == Guid.Empty) {
				PrimaryColumnValue = Guid.NewGuid();
			}
			List<EntityColumnValue> columnValues = GetStoredColumnValues(false)
				.Where(columnValue => !skipLookupColumnValues || !columnValue.Column.IsLookupType)
				.ToList();
			var insert = new Insert(UserConnection).Into(Schema.Name);
			foreach (EntityColumnValue columnValue in columnValues) {
				insert.Set(columnValue.Name, CreateColumnParameter(columnValue));
			}
			EntityColumnValueCollection insertedValues = CopyColumnValues(columnValues);
			insert.Execute();
			AcceptChanges();
			OnInserted(new EntityAfterEventArgs(insertedValues) { KeyValue = PrimaryColumnValue });
			return true;
		}

		/// <summary>
		/// Updates the changed column values of the entity's row. Returns false when nothing
		/// changed or no row has the entity's primary column value.
		/// </summary>
		public virtual bool UpdateInDB(bool validateRequired = true) {
			if (validateRequired && !ValidateRequiredColumns()) {
				throw new InvalidObjectStateException(ValidationMessages.ToString());
			}
			var e = new EntityBeforeEventArgs { KeyValue = PrimaryColumnValue };
			OnUpdating(e);
			if (e.Cancel) {
				return false;
			}
			List<EntityColumnValue> columnValues = GetStoredColumnValues(true)
				.Where(columnValue => columnValue.Column != Schema.PrimaryColumn)
				.ToList();
			if (columnValues.Count == 0) {
				return false;
			}
			var update = new Update(UserConnection, Schema.Name);
			foreach (EntityColumnValue columnValue in columnValues) {
				update.Set(columnValue.Name, CreateColumnParameter(columnValue));
			}
			update.Where(Schema.PrimaryColumn.ColumnValueName)
				.IsEqual(new QueryParameter(Schema.PrimaryColumn.ColumnValueName, PrimaryColumnValue,
					Schema.PrimaryColumn.DataValueType));
			EntityColumnValueCollection updatedValues = CopyColumnValues(columnValues);
			int count = update.Execute();
			if (count == 0) {
				return false;
			}
			AcceptChanges();
			OnUpdated(new EntityAfterEventArgs(updatedValues) { KeyValue = PrimaryColumnValue });
			return true;
		}

		/// <summary>
		/// Saves the entity on a worker thread.
		/// </summary>
		public Task<bool> SaveAsync(bool validateRequired = true, bool setColumnDefValue = true) {
			return Task.Run(() => Save(validateRequired, setColumnDefValue));
		}

		/// <summary>
		/// Deletes the entity's row on a worker thread.
		/// </summary>
		public Task<bool> DeleteAsync() {
			return Task.Run(() => Delete());
		}

		/// <summary>
		/// Deletes the entity's row.
		/// </summary>
		public virtual bool Delete() {
			return Delete(PrimaryColumnValue);
		}

		/// <summary>
		/// Deletes the row with the given primary column value. Returns whether a row was deleted.
		/// </summary>
		public virtual bool Delete(object keyValue) {
			Guid key = (Guid)ConvertValue(keyValue, typeof(Guid));
			var e = new EntityBeforeEventArgs { KeyValue = key };
			OnDeleting(e);
			if (e.Cancel) {
				return false;
			}
			EntitySchemaColumn primaryColumn = Schema.PrimaryColumn;
			var delete = (Delete)new Delete(UserConnection).From(Schema.Name)
				.Where(primaryColumn.ColumnValueName)
				.IsEqual(new QueryParameter(primaryColumn.ColumnValueName, key, primaryColumn.DataValueType));
			int count = delete.Execute();
			if (count == 0) {
				return false;
			}
			StoringState = StoringObjectState.Deleted;
			OnDeleted(new EntityAfterEventArgs(CopyColumnValues(_columnValues)) { KeyValue = key });
			return true;
		}

		public virtual object Clone() {
			return new Entity(this);
		}

		public override string ToString() {
			return SchemaName + ":" + string.Join(";", _columnValues.Select(columnValue => columnValue.ToString()));
		}

		#endregion

	}

	#endregion

}
