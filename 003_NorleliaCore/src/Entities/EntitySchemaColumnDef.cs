namespace Norlelia.Core.Entities {

	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;

	#endregion

	/// <summary>
	/// Object for generating default values for view model.
	/// </summary>
	[DesignModeGroup(Name = "General", Position = 1)]
	[DesignModeProperty(Name = "Source", Group = "General", MetaPropertyName = "FB1", UsageType = DesignModeUsageType.General, DefValue = EntitySchemaColumnDefSource.Const)]
	[DesignModeProperty(Name = "ValueSource", Group = "General", MetaPropertyName = "FB2", UsageType = DesignModeUsageType.General)]
	[DesignModeProperty(Name = "ReferenceSchemaUId", Group = "General", MetaPropertyName = "FB3", UsageType = DesignModeUsageType.General)]
	public class EntitySchemaColumnDef : IMetaDataSerializable, ICloneable {

		#region Constants: Private

		/// <summary>
		/// Source meta data property name.
		/// </summary>
		private const string SourcePropertyName = "FB1";

		/// <summary>
		/// Source type meta data property name.
		/// </summary>
		private const string ValueSourcePropertyName = "FB2";

		/// <summary>
		/// Reference schema identifier meta data property name.
		/// </summary>
		private const string ReferenceSchemaUIdPropertyName = "FB3";

		#endregion

		#region Fields: Private

		private object _valueSource;
		private Guid _referenceSchemaUId = Guid.Empty;
		private Guid _referenceValueListSchemaUId = Guid.Empty;
		private bool _isSystemValueInitialized;
		private SystemValue _systemValue;
		private UserConnection _systemUserConnection;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Constructor.
		/// </summary>
		public EntitySchemaColumnDef() {}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		public EntitySchemaColumnDef(EntitySchemaColumnDef source) {
			// ValueSource goes through its setter, which clears the cache. The source's resolved
			// SystemValue is copied afterward so it is kept.
			Source = source.Source;
			ValueSource = source.ValueSource;
			if(source._isSystemValueInitialized) {
				_systemValue = source.SystemValue;
				_isSystemValueInitialized = true;
			}
			ReferenceSchemaUId = source.ReferenceSchemaUId;
		}
		#endregion

		#region Properties: Public

		/// <summary>
		/// Source type of default value.
		/// </summary>
		[DefaultValue(EntitySchemaColumnDefSource.None)]
		public EntitySchemaColumnDefSource Source { get; set; }

		/// <summary>
		/// Prefix of the values of a sequence default.
		/// </summary>
		public string SequencePrefix { get; set; }

		/// <summary>
		/// Number of digits of the values of a sequence default.
		/// </summary>
		public int SequenceNumberOfChars { get; set; }

		/// <summary>
		/// Entity schema default value.
		/// </summary>
		public object Value {
			// How the value is found depends on Source. Const converts ValueSource to the column's
			// value type, Settings reads the system setting whose code is ValueSource, and
			// SystemValue computes it with the system user connection. None and any other source
			// throw.
			get {
				switch(Source) {
					case EntitySchemaColumnDefSource.Const:
						// A constant has no type to convert to without a parent column or its data
						// type, so null is returned.
						if(ParentColumn == null) {
							return null;
						}
						return ParentColumn.DataValueType != null
							? DataTypeUtilities.ValueAsType(ValueSource, ParentColumn.DataValueType.ValueType)
							: null;
					case EntitySchemaColumnDefSource.Settings:
						return GetSettingsValue(ValueSource);
					case EntitySchemaColumnDefSource.SystemValue:
						return GetSystemValue();
					default:
						throw new UnsupportedTypeException(
							string.Format(
								new LocalizableString("Norlelia.Core", "EntitySchemaColumnDef.Exception.InvalidSource"),
								Source, ParentColumn.Caption));
				}
			}
		}

		/// <summary>
		/// Default value of identifier.
		/// </summary>
		public object ValueSource {
			get {
				// For a value-list column, a stored item identifier is swapped on first read for
				// the item's integer value. Later reads return that integer.
				if(IsConstantValue) {
					Guid valueListSchemaUId = ReferenceValueListSchemaUId;
					if((IsValueListDataValueType && !valueListSchemaUId.Equals(Guid.Empty))
						&& _valueSource != null && StringUtilities.IsValidGuid(_valueSource.ToString())) {
						_valueSource = GetValueListItemValue(valueListSchemaUId, new Guid(_valueSource.ToString()));
					}
				}
				return _valueSource;
			}
			// Writing resets the cached SystemValue. For system values, a known code name (matched
			// without regard to case) is swapped for its fixed identifier. Identifiers and unknown
			// text are stored as given.
			set {
				_valueSource = value;
				_isSystemValueInitialized = false;
				if(!IsSystemValue) {
					return;
				}
				string systemValueCode = Convert.ToString(_valueSource);
			if (String.IsNullOrEmpty(systemValueCode)) {
				return;
			}
				EntitySchemaColumnDefSourceSystemValueSource systemValueSourceSource;
				if(Enum.TryParse(systemValueCode, true, out systemValueSourceSource)){
					switch(systemValueSourceSource) {
						case EntitySchemaColumnDefSourceSystemValueSource.CurrentTime:
							_valueSource = new Guid("{0EC58691-F653-4C6B-927E-7CD26F7F5511}");
							break;
						case EntitySchemaColumnDefSourceSystemValueSource.CurrentDate:
							_valueSource = new Guid("{91BD3856-9686-4EB2-9E7C-99F1E6CA0F02}");
							break;
						case EntitySchemaColumnDefSourceSystemValueSource.CurrentDateTime:
							_valueSource = new Guid("{D7C295D3-3146-4EE1-AC49-3A7BD0EDC45D}");
							break;
						case EntitySchemaColumnDefSourceSystemValueSource.CurrentUser:
							_valueSource = new Guid("{B70AFA32-18C9-4E69-949E-89DDAC35CA98}");
							break;
						case EntitySchemaColumnDefSourceSystemValueSource.CurrentUserContact:
							_valueSource = new Guid("{4F367CA9-549B-4A1A-B64E-A40123F52AC0}");
							break;
						case EntitySchemaColumnDefSourceSystemValueSource.CurrentUserAccount:
							_valueSource = new Guid("{C9A1FA4A-0392-4DC0-887C-B6E3D67470B8}");
							break;
						case EntitySchemaColumnDefSourceSystemValueSource.GenerateUId:
							_valueSource = new Guid("{03FAC162-6A98-4F29-8D28-DC2F23AB48DA}");
							break;
						case EntitySchemaColumnDefSourceSystemValueSource.GenerateSequentialUId:
							_valueSource = new Guid("{4E8109A3-DFD7-45ED-BADD-6E8663EA7994}");
							break;
					}
				}
			}
		}

		/// <summary>
		/// Indicates whether this is a type of Date, Time or DateTime value.
		/// </summary>
		public bool IsDateOrTimeDataValueType {
			get {
				if(ParentColumn == null) {
					return false;
				}
				if(ParentColumn.DataValueType == null) {
					return false;
				}
				var dataValueType = ParentColumn.DataValueType;
				var manager = dataValueType.DataValueTypeManager;
				return dataValueType == manager.GetInstanceByName("DateTime") ||
					   dataValueType == manager.GetInstanceByName("Time") ||
					   dataValueType == manager.GetInstanceByName("Date");
			}
			
		}

		/// <summary>
		/// Indicates whether this is a type of value list value.
		/// </summary>
		public bool IsValueListDataValueType {
			get {
				if(ParentColumn == null) {
					return false;
				}
				if(ParentColumn.DataValueType == null) {
					return false;
				}
				var dataValueType = ParentColumn.DataValueType;
				var manager = ParentColumn.DataValueTypeManager;
				return dataValueType == manager.GetInstanceByName("ValueList");
			}
		}

		/// <summary>
		/// Indicates whether default value is constant.
		/// </summary>
		public bool IsConstantValue => Source == EntitySchemaColumnDefSource.Const;

		/// <summary>
		/// Indicates whether default value is system value.
		/// </summary>
		public bool IsSystemValue => Source == EntitySchemaColumnDefSource.SystemValue;

		/// <summary>
		/// Reference schema unique identifier.
		/// </summary>
		public Guid ReferenceSchemaUId {
			get { return _referenceSchemaUId; }
			set { _referenceSchemaUId = value; }
		}

		/// <summary>
		/// Value list schema unique identifier.
		/// </summary>
		public Guid ReferenceValueListSchemaUId {
			// Filled lazily from the parent column while empty. The result stays cached once it is
			// non-empty.
			get {
				if (_referenceValueListSchemaUId
					.Equals(Guid.Empty)) {
					if (ParentColumn == null) {
						return _referenceValueListSchemaUId;
					}
					_referenceValueListSchemaUId = ParentColumn.ReferenceValueListSchemaUId;
				}
				return _referenceValueListSchemaUId;
			}
			set { _referenceValueListSchemaUId = value; }
		}

		/// <summary>
		/// Default value which generates system .
		/// </summary>
		public SystemValue SystemValue {
			// The SystemValue is resolved once and cached until ValueSource is set again.
			// ValueSource may already be a SystemValue or may be an identifier string. Anything
			// else throws.
			get {
				if(!IsSystemValue) {
					return null;
				}
				if (_isSystemValueInitialized) {
					return _systemValue;
				}
				_systemValue = ValueSource as SystemValue;
				if (_systemValue == null) {
					string valueSource = Convert.ToString(ValueSource);
					if (!StringUtilities.IsValidGuid(valueSource)) {
						throw new InvalidObjectStateException(
							new LocalizableString("Norlelia.Core", "SystemValue.Exception.InvalidIdentifierOfSystemValueForValueSource"),
							ParentColumn.Caption);
					}
					_systemValue = SystemUserConnection.SystemValueManager.GetInstanceByUId(new Guid(valueSource));
				}
				_isSystemValueInitialized = true;
				return _systemValue;
			}
		}

		/// <summary>
		/// Entity schema column that own current default.
		/// </summary>
		public EntitySchemaColumn ParentColumn { get; set; }

		/// <summary>
		/// System user connection.
		/// </summary>
		public UserConnection SystemUserConnection {
			// Resolved lazily from ParentColumn on first use, so ParentColumn must be set before
			// then unless a connection was assigned.
			get {
				return _systemUserConnection ??
					(_systemUserConnection = ParentColumn.EntitySchemaManager.AppConnection.SystemUserConnection);
			}
			set {
				_systemUserConnection = value;
			}
		}
		#endregion

		#region Methods: Private

		private object GetSettingsValue(object valueSource) {
			return SysSettings.GetValue(this.SystemUserConnection, valueSource.ToString());
		}

		private object GetSystemValue() {
			return SystemValue.GetValue(this.SystemUserConnection);
		}

		/// <summary>
		/// Shows the setting's name, or the raw code when no setting with that code is found.
		/// </summary>
		private string GetSettingsDisplayValue(object valueSource) {
			var settingsSchema = new SysSettingsSchema(this.SystemUserConnection.EntitySchemaManager);
			var settings = (SysSettings)settingsSchema.CreateEntity(this.SystemUserConnection);
			if (!settings.FetchFromDB(settingsSchema.Columns.FindByName("Code"), valueSource, true)) {
				return valueSource.ToString();
			}
			return settings.Name;
		}

		private string GetConstDisplayValue() {
			return Value.ToString();
		}

		private int GetValueListItemValue(Guid valueListSchemaUId, Guid valueListSchemaItemUId) {
			return ParentColumn.ValueListSchemaManager.GetInstanceByUId(valueListSchemaUId).Items
				.GetByUId(valueListSchemaItemUId).Value;
		}

		/// <summary>
		/// Applying the value of a serialized property.
		/// </summary>
		/// <param name="reader">Object reader, retaining meta information.</param>
		protected virtual void ApplyMetaDataValue(DataReader reader) {
			const string sourcePropertyName = SourcePropertyName;
			const string referenceSchemaUIdPropertyName = ReferenceSchemaUIdPropertyName;
			const string valueSourcePropertyName = ValueSourcePropertyName;
			switch(reader.CurrentName) {
				case sourcePropertyName:
					Source = reader.GetEnumValue<EntitySchemaColumnDefSource>();
					return;
				case referenceSchemaUIdPropertyName:
					ReferenceSchemaUId = reader.GetGuidValue();
					return;
				case valueSourcePropertyName:
					// Writes the field directly so the setter's code-to-identifier mapping and
					// cache reset are skipped. The raw string is stored.
					_valueSource = reader.GetStringValue();
					return;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns list of settings which have dataValueType equals parameter.
		/// </summary>
		/// <param name="dataValueType">Settings value type.</param>
		/// <param name="userConnection">DB connection.</param>
		/// <returns>List of settings.</returns>
		public static Dictionary<string, string> GetFilteredSettingsList(DataValueType dataValueType,
			UserConnection userConnection) {
			// Only DB data value types are supported. Float types are matched under the name
			// "Float" whatever their precise name.
			if(!(dataValueType is DBDataValueType)) {
				throw new UnsupportedTypeException();
			}
			var type = dataValueType as DBDataValueType;
			var valueTypeName = dataValueType is FloatDataValueType ? "Float" : type.Name;
			var schema = new SysSettingsSchema(userConnection.EntitySchemaManager);
			schema.InitializePrimaryInfo();
			var esq = new EntitySchemaQuery(schema);
			esq.AddColumn("Code");
			esq.AddColumn("Name");
			IEntitySchemaQueryFilterItem filter = esq.CreateFilterWithParameters(FilterComparisonType.Equal,
				"ValueTypeName", valueTypeName);
			esq.Filters.Add(filter);
			Select sysSettingSelect = esq.GetSelectQuery(userConnection);
			var settings = new Dictionary<string, string>();
			using(var dbExecutor = userConnection.EnsureDBConnection()) {
				using(var reader = sysSettingSelect.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						// Duplicate setting codes would make Add throw.
						settings.Add(reader.GetString(reader.GetOrdinal("Code")), reader.GetString(reader.GetOrdinal("Name")));
					}
				}
			}
			return settings;
		}

		/// <summary>
		/// Compares the current an object to another from EntitySchemaColumnDef type.
		/// </summary>
		/// <param name="obj">The object to compare with the current entity.</param>
		/// <returns>true if the current entity is equal to the other entity; otherwise, false.</returns>
		public override bool Equals(object obj) {
			return Equals(obj as EntitySchemaColumnDef);
		}

		/// <summary>
		/// Acts as the default hash function.
		/// </summary>
		/// <returns>Displays the hash value of the current entity.</returns>
		public override int GetHashCode() {
			return GetType().GetHashCode();
		}

		/// <summary>
		/// Compares the current an entity to another from EntitySchemaColumnDef type.
		/// </summary>
		/// <param name="comparedValue">The object to compare with the current entity.</param>
		/// <returns>true if the current entity is equal to the other entity; otherwise, false.</returns>
		public bool Equals(EntitySchemaColumnDef comparedValue)
		{
			if (comparedValue == null) {
				return false;
			}
			if (Source != comparedValue.Source) {
				return false;
			}
			if (ReferenceSchemaUId != comparedValue.ReferenceSchemaUId) {
				return false;
			}
			// With no source, only Source and ReferenceSchemaUId are compared.
			if (Source == EntitySchemaColumnDefSource.None) {
				return true;
			}
			// System values are compared by the identifier of their resolved SystemValue, so an
			// identifier and a code name that resolve to the same value compare equal.
			if (IsSystemValue) {
				return SystemValue.UId == comparedValue.SystemValue.UId;
			}
			return object.Equals(ValueSource, comparedValue.ValueSource);
		}

		/// <summary>
		/// Read metadata.
		/// </summary>
		/// <param name="reader"><see cref="DataReader"/></param>
		public void ReadMetaData(DataReader reader) {
			// Reads properties until the reader reports an empty name, which ends this object's
			// block.
			while(!string.IsNullOrEmpty(reader.CurrentName)) {
				ApplyMetaDataValue(reader);
				reader.Read();
			}
		}

		/// <summary>
		/// Write metadata.
		/// </summary>
		/// <param name="writer"><see cref="DataWriter"/></param>
		public void WriteMetaData(DataWriter writer) {
			writer.WriteValue(SourcePropertyName, Source, EntitySchemaColumnDefSource.None);
			writer.WriteValue(ReferenceSchemaUIdPropertyName, ReferenceSchemaUId, Guid.Empty);
			// System values are written as their identifier, not the stored object, so they read
			// back as a Guid string.
			if (ValueSource != null) {
				writer.WriteValue(ValueSourcePropertyName,
					(IsSystemValue ? SystemValue.UId : ValueSource).ToString(), string.Empty);
			}
		}

		/// <summary>
		/// Returns display value, for example, to show in view.
		/// </summary>
		/// <returns>Options of default value.</returns>
		public string GetDisplayValue() {
			switch(Source) {
				case EntitySchemaColumnDefSource.Const:
					return GetConstDisplayValue();
				case EntitySchemaColumnDefSource.Settings:
					return GetSettingsDisplayValue(ValueSource);
				case EntitySchemaColumnDefSource.SystemValue:
					return SystemValue.Caption;
				case EntitySchemaColumnDefSource.None:
					return "(" + new LocalizableString("Norlelia.Core", "EntitySchemaColumnDefSource.None")
						+ ")";
				default:
					throw new UnsupportedTypeException(
							string.Format(
								new LocalizableString("Norlelia.Core", "EntitySchemaColumnDef.Exception.NotSuportedSourceDisplayValue"),
								Source));
			}
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Copy current entity.
		/// </summary>
		/// <returns>Copy of the entity.</returns>
		public object Clone()
		{
			return new EntitySchemaColumnDef(this);
		}
		#endregion
	}

}
