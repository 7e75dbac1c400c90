using System;
using System.Linq;
using System.Collections.Generic;
using System.Web;

using Norlelia.Common;
using Norlelia.Core.Configuration;
using Norlelia.Core.Entities;
using Norlelia.Core.Process;
using Norlelia.Core.Store;
using Column = Norlelia.Core.DB.Column;

namespace Norlelia.Core
{
	#region Class: SchemaProperty

	/// <summary>
	/// Represents schema property class.
	/// </summary>
	[DesignModeProperty(Name = "DataValueTypeUId", UsageType = DesignModeUsageType.None, MetaPropertyName = "S2")]
	[DesignModeProperty(Name = "ReferenceSchemaUId", UsageType = DesignModeUsageType.None, MetaPropertyName = "S4")]
	[DesignModeProperty(Name = "ReferenceValueListSchemaUId", UsageType = DesignModeUsageType.None, MetaPropertyName = "S5")]
	public abstract class SchemaProperty : MetaItem
	{

		/// <summary>
		/// Name of the intrenal MetaData property that serialize and store the data value type Unique identifier in
		/// MetaData format.
		/// </summary>
		private const string DataValueTypeUIdPropertyName = "S2";

		/// <summary>
		/// Name of the intrenal MetaData property that serialize and store the reference schema Unique identifier in
		/// MetaData format.
		/// </summary>
		private const string ReferenceSchemaUIdPropertyName = "S4";

		/// <summary>
		/// Name of the intrenal MetaData property that serialize and store the reference value list schema Unique
		/// identifier in MetaData format.
		/// </summary>
		private const string ReferenceValueListSchemaUIdPropertyName = "S5";

		/// <summary>
		/// Gets the <see cref = "DataValueTypeManager" /> instance.
		/// </summary>
		public DataValueTypeManager DataValueTypeManager
		{
			get {
				if (_isDataValueTypeManagerInitialized) {
					return _dataValueTypeManager;
				}
				// Only an entity schema parent supplies a manager; otherwise the null result is
				// cached and not looked up again until the setter is used.
				var entitySchema = ParentMetaSchema as EntitySchema;
				if (entitySchema != null) {
					_dataValueTypeManager = entitySchema.DataValueTypeManager;
				}
				_isDataValueTypeManagerInitialized = true;
				return _dataValueTypeManager;
			}
			set {
				_dataValueTypeManager = value;
				_isDataValueTypeManagerInitialized = true;
			}
		}


		/// <summary>
		/// Indicates whether the <see cref = "DataValueTypeManager" /> was initialized.
		/// </summary>
		private bool _isDataValueTypeManagerInitialized;

		/// <summary>
		/// Instance of the data value type manager.
		/// </summary>
		private DataValueTypeManager _dataValueTypeManager;

		/// <summary>
		/// Gets or sets the data value type Unique identifier.
		/// </summary>
		/// <value>Data value type Unique identifier.</value>
		public Guid DataValueTypeUId {
			get {
				return _dataValueTypeUId;
			}
			set {
				// An unchanged UId keeps the resolved type; a new one drops it so the next read
				// looks it up again.
				if (_dataValueTypeUId.Equals(value)) {
					return;
				}
				_dataValueTypeUId = value;
				_dataValueType = null;
				_isDataValueTypeInitialized = false;
			}
		}

		/// <summary>
		/// Data value type Unique identifier.
		/// </summary>
		private Guid _dataValueTypeUId;

		/// <summary>
		/// Gets or sets the data value type.
		/// </summary>
		/// <value>Data value type.</value>
		/// <exception cref ="Norlelia.Core.UniqueIdentifierException">
		/// Error occurs when DataValueType.UId not found in <see cref="Schema"/>.
		/// </exception>
		public virtual DataValueType DataValueType {
			get {
				if (_isDataValueTypeInitialized) {
					return _dataValueType;
				}
				// An empty UId always yields no type; without a manager the cached value stays as
				// it was and is still marked initialized.
				if (Guid.Empty.Equals(_dataValueTypeUId)) {
					_dataValueType = null;
				} else if (DataValueTypeManager != null) {
					_dataValueType = DataValueTypeManager.GetInstanceByUId(_dataValueTypeUId);
				}
				_isDataValueTypeInitialized = true;
				return _dataValueType;
			}
			set {
				if (ReferenceEquals(_dataValueType, value)) {
					return;
				}
				_dataValueType = value;
				// Keeps the UId in step with the type so that writing metadata stores the UId of
				// the assigned instance.
				_dataValueTypeUId = (_dataValueType == null) ? Guid.Empty : _dataValueType.UId;
				_isDataValueTypeInitialized = true;
			}
		}

		/// <summary>
		/// Indicates whether the <see cref = "DataValueType" /> was initialized.
		/// </summary>
		private bool _isDataValueTypeInitialized;

		/// <summary>
		/// Data value type instance.
		/// </summary>
		private DataValueType _dataValueType;

		/// <summary>
		/// Gets a value indicating whether the entity class property is inherited from the
		/// parent entity schem.
		/// </summary>
		public bool IsInherited {
			get {
				// A property counts as inherited only when both UIds are set and the schema that
				// created it differs from the parent.
				return ((ParentMetaSchema != null) && (!GuidUtilities.IsEmpty(ParentMetaSchema.UId)) &&
					(!GuidUtilities.IsEmpty(CreatedInSchemaUId)) && (CreatedInSchemaUId != ParentMetaSchema.UId));
			}
		}

		/// <summary>
		/// Gets a value indicating whether the entity class property is the 
		/// inherited property with the new value.
		/// </summary>
		public bool IsOverride {
			get {
				if (_isIsOverrideInitialized) {
					return _isOverride;
				}
				// Without a parent the result is not cached, so it is computed again once a parent
				// is set.
				if (ParentMetaSchema == null) {
					return false;
				}
				// Overridden means the parent changed a property created elsewhere; the value is
				// cached and not recomputed if those UIds change later.
				_isOverride = (ModifiedInSchemaUId.Equals(ParentMetaSchema.UId) && (!ModifiedInSchemaUId.Equals(CreatedInSchemaUId)));
				_isIsOverrideInitialized = true;
				return _isOverride;
			}
		}

		/// <summary>
		/// Indicates whether <see cref = "IsOverride" /> property was initialized.
		/// </summary>
		private bool _isIsOverrideInitialized;

		/// <summary>
		/// Is property overriden.
		/// </summary>
		private bool _isOverride;

		/// <summary>
		/// Gets a value indicating whether the entity class property is lookup type.
		/// </summary>
		public bool IsLookupType {
			get {
				return ((DataValueType != null) && DataValueType.IsLookup);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the entity class property is multi lookup type.
		/// </summary>
		public bool IsMultiLookupType {
			get {
				return ((DataValueType != null) && DataValueType.IsMultiLookup);
			}
		}

		/// <summary>
		/// Value List Schema manager name.
		/// </summary>
		private string _valueListSchemaManagerName = "ValueListSchemaManager";

		/// <summary>
		/// Gets or sets the value list schema manager name.
		/// </summary>
		public string ValueListSchemaManagerName {
			get {
				return _valueListSchemaManagerName;
			}
			set {
				_valueListSchemaManagerName = value;
			}
		}

		/// <summary>
		/// Entity schema manager name.
		/// </summary>
		private string _entitySchemaManagerName;

		/// <summary>
		/// Gets or sets the entity schema manager name.
		/// </summary>
		public string EntitySchemaManagerName {
			get {
				// A null or empty name falls back to the default manager name on every read.
				if (string.IsNullOrEmpty(_entitySchemaManagerName)) {
					_entitySchemaManagerName = "EntitySchemaManager";
				}
				return _entitySchemaManagerName;
			}
			set {
				_entitySchemaManagerName = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the entity class property is option type.
		/// </summary>
		public bool IsValueListType {
			get {
				return ((DataValueType != null) && (DataValueType.Name == "ValueList"));
			}
		}

		/// <summary>
		/// Initializes new class instance.
		/// </summary>
		protected SchemaProperty() {
		}

		/// <summary>
		/// Initializes new class instance.
		/// </summary>
		/// <param name="provider">Schema Manager Provider</param>
		/// <exception cref="ArgumentNullException">
		/// Error occurs when instance parameter is null.
		/// </exception>
		protected SchemaProperty(SchemaManagerProvider provider) {
			if (provider == null) {
				throw new ArgumentNullException("provider");
			}
			_schemaManagerProvider = provider;
			// The provider's connection must already be available because the application provider
			// is taken from it here.
			_appManagerProvider = _schemaManagerProvider.AppConnection.AppManagerProvider;
		}

		/// <summary>
		/// Initializes new class instance.
		/// </summary>
		/// <param name="schema">Parent schema.</param>
		/// <param name="dataValueType">Data value type.</param>
		/// <exception cref="ArgumentNullException">
		/// Error occurs when one of the parameters is null.
		/// </exception>
		protected SchemaProperty(Schema schema, DataValueType dataValueType) {
			if (schema == null) {
				throw new ArgumentNullException("schema");
			}
			if (dataValueType == null) {
				throw new ArgumentNullException("dataValueType");
			}
			ParentMetaSchema = schema;
			_schemaManagerProvider = schema.SchemaManagerProvider;
			_appManagerProvider = schema.AppManagerProvider;
			// Assigned through the property so the UId is set as well.
			DataValueType = dataValueType;
		}

		/// <summary>
		/// Initializes new class copy instance.
		/// </summary>
		/// <param name="source">Copying entity property instance.</param>
		protected SchemaProperty(SchemaProperty source)
			: base(source) {
			_schemaManagerProvider = source._schemaManagerProvider;
			_appManagerProvider = source._appManagerProvider;
			_entitySchemaManagerName = source.EntitySchemaManagerName;
			_valueListSchemaManagerName = source.ValueListSchemaManagerName;
			_isDataValueTypeManagerInitialized = source._isDataValueTypeManagerInitialized;
			_dataValueTypeManager = source._dataValueTypeManager;
			var parentEntitySchema = ParentMetaSchema as EntitySchema;
			// When the copied property is the parent's hierarchy column, the link points at the
			// parent schema itself rather than being looked up again by UId.
			if ((parentEntitySchema != null) && (parentEntitySchema.HierarchyColumn != null) &&
				parentEntitySchema.HierarchyColumn.UId.Equals(source.UId)) {
				ReferenceSchema = parentEntitySchema;
			} else {
				ReferenceSchemaUId = source.ReferenceSchemaUId;
			}
			ReferenceValueListSchemaUId = source.ReferenceValueListSchemaUId;
			Caption = new LocalizableString(source.Caption);
			Description = new LocalizableString(source.Description);
			// The flag is copied first, and the setters below then set the value and its UId; with
			// a null source type the UId setter resets the flag unless the UId is unchanged.
			_isDataValueTypeInitialized = source._isDataValueTypeInitialized;
			if (source._dataValueType == null) {
				DataValueTypeUId = source._dataValueTypeUId;
			} else {
				DataValueType = source._dataValueType;
			}
		}

		/// <summary>
		/// Reference schema instance.
		/// </summary>
		private EntitySchema _referenceSchema;
		/// <summary>
		/// Gets or sets the reference schema.
		/// </summary>
		public virtual EntitySchema ReferenceSchema {
			get {
				if (_isReferenceSchemaInitialized) {
					return _referenceSchema;
				}
				if (!GuidUtilities.IsEmpty(_referenceSchemaUId)) {
					// Properties read from metadata resolve the link through the metadata lookup,
					// others through the cached instances by UId.
					_referenceSchema = IsSerializedFromMetaData ? EntitySchemaManager.FindInstanceFromMetaData(_referenceSchemaUId) : EntitySchemaManager.FindInstanceByUId(_referenceSchemaUId);
					// A schema that refers to itself may not be found yet while it is being
					// loaded, so the parent is used when its UId matches and it has the default
					// kind.
					if ((_referenceSchema == null) && (ParentMetaSchema != null) && (ParentMetaSchema.UId == _referenceSchemaUId)) {
						var parentSchema = (EntitySchema)ParentMetaSchema;
						// EntitySchemaKind has no Default: its default kind is General.
						if (parentSchema.Kind == EntitySchemaKind.General) {
							_referenceSchema = parentSchema;
						}
					}
					// A failed lookup is cached as null too; setting ReferenceSchemaUId to a new
					// value is what triggers another lookup.
					_isReferenceSchemaInitialized = true;
					return _referenceSchema;
				}
				// With an empty UId nothing is cached, so a later UId change is picked up on the
				// next read.
				return null;
			}
			set {
				_referenceSchema = value;
				_referenceSchemaUId = (_referenceSchema == null) ? Guid.Empty : _referenceSchema.UId;
				_isReferenceSchemaInitialized = true;
			}
		}

		/// <summary>
		/// Reference schema unique identificator.
		/// </summary>
		private Guid _referenceSchemaUId;

		/// <summary>
		/// Gets or sets the reference schema unique identificator.
		/// </summary>
		public virtual Guid ReferenceSchemaUId {
			get {
				return _referenceSchemaUId;
			}
			set {
				if (_referenceSchemaUId.Equals(value)) {
					return;
				}
				_referenceSchemaUId = value;
				_referenceSchema = null;
				_isReferenceSchemaInitialized = false;
			}
		}
		/// <summary>
		/// Reference Value list schema instance.
		/// </summary>
		private ValueListSchema _referenceValueListSchema;
		/// <summary>
		/// Gets or sets the reference Value list schema.
		/// </summary>
		public virtual ValueListSchema ReferenceValueListSchema {
			get {
				if (_isReferenceValueListSchemaInitialized) {
					return _referenceValueListSchema;
				}
				if (!GuidUtilities.IsEmpty(_referenceValueListSchemaUId)) {
					_referenceValueListSchema = ValueListSchemaManager.FindInstanceByUId(_referenceValueListSchemaUId);
					// Only a found value list is cached; a miss is looked up again on every read.
					if (_referenceValueListSchema != null) {
						_isReferenceValueListSchemaInitialized = true;
						return _referenceValueListSchema;
					}
				}
				return null;
			}
			set {
				if (ReferenceEquals(_referenceValueListSchema, value)) {
					return;
				}
				_referenceValueListSchema = value;
				_referenceValueListSchemaUId = (_referenceValueListSchema == null) ? Guid.Empty : _referenceValueListSchema.UId;
				_isReferenceValueListSchemaInitialized = true;
			}
		}

		/// <summary>
		/// Reference Value list schema unique identificator.
		/// </summary>
		private Guid _referenceValueListSchemaUId;

		/// <summary>
		/// Gets or sets the reference Value list schema unique identificator.
		/// </summary>
		public virtual Guid ReferenceValueListSchemaUId {
			get {
				return _referenceValueListSchemaUId;
			}
			set {
				if (_referenceValueListSchemaUId.Equals(value)) {
					return;
				}
				_referenceValueListSchemaUId = value;
				_referenceValueListSchema = null;
				_isReferenceValueListSchemaInitialized = false;
			}
		}

		/// <summary>
		/// Indicates whether the <see cref="ReferenceSchema"/> was initialized.
		/// </summary>
		private bool _isReferenceSchemaInitialized;

		/// <summary>
		/// Indicates whether the <see cref="ReferenceValueListSchema"/> was initialized.
		/// </summary>
		private bool _isReferenceValueListSchemaInitialized;

		/// <summary>
		/// Gets the caption of the entity class property. Value can be defined as localizable.
		/// </summary>
		public abstract LocalizableString Caption {
			get;
			set;
		}

		/// <summary>
		/// Gets the description of the entity class property. Value can be defined as localizable.
		/// </summary>
		public abstract LocalizableString Description {
			get;
			set;
		}

		/// <summary>
		/// Gets the application manager provider instance.
		/// </summary>
		/// <value>Application ManagerProvider instance.</value>
		public ManagerProvider AppManagerProvider {
			get {
				return _appManagerProvider;
			}
		}

		/// <summary>
		/// Application manager provider instance.
		/// </summary>
		private readonly ManagerProvider _appManagerProvider;

		/// <summary>
		/// Schema manager provider instance.
		/// </summary>
		private SchemaManagerProvider _schemaManagerProvider;

		/// <summary>
		/// Gets the schema manager provider instance.
		/// </summary>
		/// <value>SchemaManagerProvider instance.</value>
		public SchemaManagerProvider SchemaManagerProvider {
			get {
				// Without a provider given in a constructor, the parent must be a Schema; any
				// other parent type fails the cast.
				return _schemaManagerProvider ?? (_schemaManagerProvider = ((Schema)ParentMetaSchema).SchemaManagerProvider);
			}
		}

		/// <summary>
		/// Gets access to managed entity schemas.
		/// </summary>
		public EntitySchemaManager EntitySchemaManager {
			get {
				// If the named manager is not an entity schema manager the result is null and the
				// lookup is repeated on the next read.
				return _entitySchemaManager ?? (_entitySchemaManager = SchemaManagerProvider.GetManager(this.EntitySchemaManagerName) as EntitySchemaManager);
			}
			internal set {
				_entitySchemaManager = value;
			}
		}

		/// <summary>
		/// Entity schema manager instance.
		/// </summary>
		private EntitySchemaManager _entitySchemaManager;

		/// <summary>
		/// Gets access to managed value list schemas.
		/// </summary>
		public ValueListSchemaManager ValueListSchemaManager {
			get {
				return _valueListSchemaManager ?? (_valueListSchemaManager = SchemaManagerProvider.GetManager(this.ValueListSchemaManagerName) as ValueListSchemaManager);
			}
		}

		/// <summary>
		/// Value list schema manager instance.
		/// </summary>
		private ValueListSchemaManager _valueListSchemaManager;


		#region Methods: Protected

		/// <summary>
		/// Updates the current instance state according to the specified metadata value.
		/// </summary>
		/// <param name="reader">Provides quick access to metadata using a forward-only cursor model.</param>
		protected override void ApplyMetaDataValue(DataReader reader) {
			// Base fields are applied first; only the three link UIds are handled here, other
			// names are ignored.
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case DataValueTypeUIdPropertyName:
					DataValueTypeUId = reader.GetGuidValue();
					break;
				case ReferenceSchemaUIdPropertyName:
					ReferenceSchemaUId = reader.GetGuidValue();
					break;
				case ReferenceValueListSchemaUIdPropertyName:
					ReferenceValueListSchemaUId = reader.GetGuidValue();
					break;
			}
		}

		/// <summary>
		/// Initialized localizable values.
		/// </summary>
		/// <param name="storage">Resource storage.</param>
		/// <param name="resourceManagerName">Resource manager name.</param>
		/// <param name="resourceGroupName">Resource group name.</param>
		/// <param name="resetCachedValues">Поле, определяющее надо ли сбрасывать кэшированые значения.
		/// </param>
		protected internal void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
			string resourceGroupName, bool resetCachedValues = false) {
			// With an empty group name the resource key is just the suffix; otherwise the group
			// and suffix are joined by a dot.
			Caption.SetResourceInfo(storage, resourceManagerName, resourceGroupName.ConcatIfNotEmpty("Caption", "."),
				resetCachedValues);
			Description.SetResourceInfo(storage, resourceManagerName, resourceGroupName.ConcatIfNotEmpty("Description", "."),
				resetCachedValues);
		}

		/// <summary>
		/// Writes <see cref = "SchemaProperty" /> into specified <see cref = "DataWriter" />.
		/// </summary>
		/// <param name = "writer"><see cref = "DataWriter" /> instance.</param>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Each UId is written with Guid.Empty as the default value, which matches what an
			// unset link holds.
			writer.WriteValue(DataValueTypeUIdPropertyName, DataValueTypeUId, Guid.Empty);
			writer.WriteValue(ReferenceSchemaUIdPropertyName, ReferenceSchemaUId, Guid.Empty);
			writer.WriteValue(ReferenceValueListSchemaUIdPropertyName, ReferenceValueListSchemaUId, Guid.Empty);
		}

		#endregion
	}

	#endregion
}
