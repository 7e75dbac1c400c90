namespace Norlelia.Core
{
	using System;
	using System.Data;
	using System.Text;
	using Norlelia.Common;
	using Norlelia.Core.Entities;
	using Norlelia.Core.DB;

	#region Class: DataValueType

	/// <summary>
	/// Provides with functionality of a data type of the value which is processed by application.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	[System.Diagnostics.DebuggerDisplay("Name = {Name}")]
	public abstract class DataValueType : IManagerItemInstance
	{
		#region Fields: Private

		/// <summary>
		/// Stores the reference to the manager, which 
		/// values of this type are managed by.
		/// </summary>
		private readonly DataValueTypeManager _dataValueTypeManager;

		/// <summary>
		/// Stores the value the <see cref="Name"/> property.
		/// </summary>
		private string _name;

		/// <summary>
		/// Stores the value of the <see cref="Caption"/> property.
		/// </summary>
		private LocalizableString _caption;

		/// <summary>
		/// Stores the value of the <see cref="Description"/> property.
		/// </summary>
		private LocalizableString _description;

		/// <summary>
		/// Indicates whether the <see cref="UsageType"/> property has been initialized.
		/// </summary>
		private bool _isUsageTypeInitialized;

		/// <summary>
		/// Stores the value of the <see cref="UsageType"/> property.
		/// </summary>
		private DesignModeUsageType _usageType;

		/// <summary>
		/// Indicates whether the <see cref="Editor"/> property has been initialized.
		/// </summary>
		private bool _isEditorInitialized;

		/// <summary>
		/// Stores the value of the <see cref="Editor"/> property.
		/// </summary>
		private DataValueTypeEditor _editor;

		#endregion

		#region Static Fields: Private

		/// <summary>
		/// Boolean data value type UId.
		/// </summary>
		private static readonly Guid _booleanDataValueTypeUId = new Guid("{90B65BF8-0FFC-4141-8779-2420877AF907}");

		/// <summary>
		/// Short text data value type UId.
		/// </summary>
		private static readonly Guid _shortTextDataValueTypeUId = new Guid("{325A73B8-0F47-44A0-8412-7606F78003AC}");

		/// <summary>
		/// Medium text data value type UId.
		/// </summary>
		private static readonly Guid _mediumTextDataValueTypeUId = new Guid("{DDB3A1EE-07E8-4D62-B7A9-D0E618B00FBD}");

		/// <summary>
		/// Long text data value type UId.
		/// </summary>
		private static readonly Guid _longTextDataValueTypeUId = new Guid("{5CA35F10-A101-4C67-A96A-383DA6AFACFC}");

		/// <summary>
		/// Max size text data value type UId.
		/// </summary>
		private static readonly Guid _maxSizeTextDataValueTypeUId = new Guid("{C0F04627-4620-4bc0-84E5-9419DC8516B1}");

		/// <summary>
		/// Text data value type UId.
		/// </summary>
		private static readonly Guid _textDataValueTypeUId = new Guid("{8B3F29BB-EA14-4ce5-A5C5-293A929B6BA2}");

		/// <summary>
		/// Secure text data value type UId.
		/// </summary>
		private static readonly Guid _secureTextDataValueTypeUId = new Guid("{3509B9DD-2C90-4540-B82E-8F6AE85D8248}");

		/// <summary>
		/// Hash text data value type UId.
		/// </summary>
		private static readonly Guid _hashTextDataValueTypeUId = new Guid("{ECBCCE18-2A17-4ead-829A-9D02FA9578A4}");

		/// <summary>
		/// DBObject name data value type UId.
		/// </summary>
		private static readonly Guid _dbObjectNameDataValueTypeUId =new Guid("{0EAAA70F-2A5A-444e-BDF1-98B37895C820}");

		/// <summary>
		/// Localizable string data value type UId.
		/// </summary>
		private static readonly Guid _localizableStringDataValueTypeUId = new Guid("{95C6E6C4-2CC8-46BE-A1CB-96F942655F86}");

		/// <summary>
		/// Integer data value tyoe UId.
		/// </summary>
		private static readonly Guid _integerDataValueTypeUId = new Guid("{6B6B74E2-820D-490E-A017-2B73D4CCF2B0}");

		/// <summary>
		/// Float data value type UId.
		/// </summary>
		private static readonly Guid _floatDataValueTypeUId = new Guid("{57EE4C31-5EC4-45FA-B95D-3A2868AA89A8}");

		/// <summary>
		/// Float1 data value type UId.
		/// </summary>
		private static readonly Guid _float1DataValueTypeUId = new Guid("{07BA84CE-0BF7-44B4-9F2C-7B15032EB98C}");

		/// <summary>
		/// Float2 data value type UId.
		/// </summary>
		private static readonly Guid _float2DataValueTypeUId = new Guid("{5CC8060D-6D10-4773-89FC-8C12D6F659A6}");

		/// <summary>
		/// Float3 data value type UId.
		/// </summary>
		private static readonly Guid _float3DataValueTypeUId = new Guid("{3F62414E-6C25-4182-BCEF-A73C9E396F31}");

		/// <summary>
		/// Float4 data value type UId.
		/// </summary>
		private static readonly Guid _float4DataValueTypeUId = new Guid("{FF22E049-4D16-46EE-A529-92D8808932DC}");

		/// <summary>
		/// Money data value type UId.
		/// </summary>
		private static readonly Guid _moneyDataValueTypeUId = new Guid("{969093E2-2B4E-463B-883A-3D3B8C61F0CD}");

		/// <summary>
		/// Lookup data value type UId.
		/// </summary>
		private static readonly Guid _lookupDataValueTypeUId = new Guid("{B295071F-7EA9-4e62-8D1A-919BF3732FF2}");

		/// <summary>
		/// GUID data value type UId.
		/// </summary>
		private static readonly Guid _guidDataValueTypeUId = new Guid("{23018567-A13C-4320-8687-FD6F9E3699BD}");

		/// <summary>
		/// DateTime data value ytpe UId.
		/// </summary>
		private static readonly Guid _dateTimeDataValueTypeUId = new Guid("{D21E9EF4-C064-4012-B286-FA1A8171DA44}");

		/// <summary>
		/// Date data value type UId.
		/// </summary>
		private static readonly Guid _dateDataValueTypeUId = new Guid("{603D4960-A1A2-45e9-B232-206A54421B01}");

		/// <summary>
		/// Binary data value type UId.
		/// </summary>
		private static readonly Guid _binaryDataValueTypeUId = new Guid("{B7342B7A-5DDE-40de-AA7C-24D2A57B3202}");

		/// <summary>
		/// Time data value type UId.
		/// </summary>
		private static readonly Guid _timeDataValueTypeUId = new Guid("{04CC757B-8F06-482c-8A1A-0C0E171D2410}");

		/// <summary>
		/// Entity collection data value type UId.
		/// </summary>
		private static readonly Guid _entityCollectionDataValueTypeUId = new Guid("{51FB23BA-3EB2-11E2-B7D5-B0C76188709B}");

		/// <summary>
		/// Entity column mapping data value type UId.
		/// </summary>
		private static readonly Guid _entityColumnMappingCollectionDataValueTypeUId = new Guid("{B53EAA2A-4BB7-4A6B-9F4F-58CCAB293E31}");

		/// <summary>
		/// Localizable parameter values list data value type UId.
		/// </summary>
		private static readonly Guid _localizableParameterValuesListDataValueTypeUId = new Guid("{CFFC4762-C5C7-44BC-8CC6-CB55ABA6E06B}");

		/// <summary>
		/// Meta data text data value type UId.
		/// </summary>
		private static readonly Guid _metaDataTextDataValueTypeUId = new Guid("{394E160F-C8E0-46FA-9C0D-75D97E9E9169}");

		#endregion

		#region Constructors: Protected

		/// <summary>
		/// Initializes a new instance of the <see cref="DataValueType"/> class.
		/// </summary>
		protected DataValueType(DataValueTypeManager dataValueTypeManager) {
			_dataValueTypeManager = dataValueTypeManager;
			// Caption and Description start empty so that derived constructors can call
			// SetResourceInfo on them and the setters have something to merge into.
			Caption = new LocalizableString();
			Description = new LocalizableString();
			// Derived constructors narrow this to the CLR type their values hold.
			ValueType = typeof(object);
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Returns boolean data value type UId.
		/// </summary>
		public static Guid BooleanDataValueTypeUId {
			get {
				return _booleanDataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns short text data value type UId.
		/// </summary>
		public static Guid ShortTextDataValueTypeUId {
			get {
				return _shortTextDataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns medium text data type UId.
		/// </summary>
		public static Guid MediumTextDataValueTypeUId {
			get {
				return _mediumTextDataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns long text data type UId.
		/// </summary>
		public static Guid LongTextDataValueTypeUId {
			get {
				return _longTextDataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns max size text data value type UId.
		/// </summary>
		public static Guid MaxSizeTextDataValueTypeUId {
			get {
				return _maxSizeTextDataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns text data value type UId.
		/// </summary>
		public static Guid TextDataValueTypeUId {
			get {
				return _textDataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns secure text data value type UId.
		/// </summary>
		public static Guid SecureTextDataValueTypeUId {
			get {
				return _secureTextDataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns hash text data value type UId.
		/// </summary>
		public static Guid HashTextDataValueTypeUId {
			get {
				return _hashTextDataValueTypeUId;
			}
		}

		/// <summary>
		/// Return DBObject name data value type UId.
		/// </summary>
		public static Guid DbObjectNameDataValueTypeUId {
			get {
				return _dbObjectNameDataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns localizable string data value type UId.
		/// </summary>
		public static Guid LocalizableStringDataValueTypeUId {
			get {
				return _localizableStringDataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns integer data value type UId.
		/// </summary>
		public static Guid IntegerDataValueTypeUId {
			get {
				return _integerDataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns float data value type UId.
		/// </summary>
		public static Guid FloatDataValueTypeUId {
			get {
				return _floatDataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns float1 data value type UId.
		/// </summary>
		public static Guid Float1DataValueTypeUId {
			get {
				return _float1DataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns float2 data value type UId.
		/// </summary>
		public static Guid Float2DataValueTypeUId {
			get {
				return _float2DataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns float3 data value type UId.
		/// </summary>
		public static Guid Float3DataValueTypeUId {
			get {
				return _float3DataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns float4 data value type UId.
		/// </summary>
		public static Guid Float4DataValueTypeUId {
			get {
				return _float4DataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns money data value type UId.
		/// </summary>
		public static Guid MoneyDataValueTypeUId {
			get {
				return _moneyDataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns lookup data value type UId.
		/// </summary>
		public static Guid LookupDataValueTypeUId {
			get {
				return _lookupDataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns GUID data value type UId.
		/// </summary>
		public static Guid GuidDataValueTypeUId {
			get {
				return _guidDataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns date time data value type UId.
		/// </summary>
		public static Guid DateTimeDataValueTypeUId {
			get {
				return _dateTimeDataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns date data value type UId.
		/// </summary>
		public static Guid DateDataValueTypeUId {
			get {
				return _dateDataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns binary data value type UId.
		/// </summary>
		public static Guid BinaryDataValueTypeUId {
			get {
				return _binaryDataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns time data value type UId.
		/// </summary>
		public static Guid TimeDataValueTypeUId {
			get {
				return _timeDataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns enitty collection data value type UId.
		/// </summary>
		public static Guid EntityCollectionDataValueTypeUId {
			get {
				return _entityCollectionDataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns entitiy column mapping identification.
		/// </summary>
		public static Guid EntityColumnMappingCollectionDataValueTypeUId {
			get {
				return _entityColumnMappingCollectionDataValueTypeUId;
			}
		}

		/// <summary>
		/// Returns localizable paramater value list data value type UId.
		/// </summary>
		public static Guid LocalizableParameterValuesListDataValueTypeUId {
			get {
				return _localizableParameterValuesListDataValueTypeUId;
			}
		}
		/// <summary>
		/// Returns meta data text data value type UId.
		/// </summary>
		public static Guid MetaDataTextDataValueTypeUId {
			get {
				return _metaDataTextDataValueTypeUId;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets the manager item, which stores information about this item.
		/// </summary>
		public IManagerItem ManagerItem {
			get;
			set;
		}

		/// <summary>
		/// Gets the manager, in which the item is placed.
		/// </summary>
		public IManager Manager {
			get {
				// Throws a NullReferenceException until ManagerItem has been assigned.
				return ManagerItem.Manager;
			}
		}

		/// <summary>
		/// Gets the reference to the manager of values, which is storing value of this type.
		/// </summary>
		/// <value>The data value type manager.</value>
		public DataValueTypeManager DataValueTypeManager {
			get {
				return _dataValueTypeManager;
			}
		}

		/// <summary>
		/// Gets or sets unique identifier of the value type.
		/// </summary>
		public Guid UId {
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the name of the value type.
		/// </summary>
		/// <remarks>
		/// A type name must be a valid identifier and is used to uniquely identify a type
		/// in public scope. Type name is usually set via metadata.
		/// </remarks>
		/// <exception cref="ArgumentException">
		/// The specified value is not a valid identifier.
		/// </exception>
		public string Name {
			get {
				return _name;
			}
			set {
				// The value must be a valid identifier or empty; otherwise the name is left
				// unchanged and an ArgumentException is thrown.
				if (StringUtilities.IsValidIdentifierOrEmpty(value)) {
					_name = value;
				} else {
					throw new ArgumentException(string.Format(new LocalizableString("Norlelia.Core", "DataValueType.Exception.TypeNameIsNotValidIdentifier"), value));
				}
			}
		}

		/// <summary>
		/// Returns caption value localized for current culture.
		/// </summary>
		public LocalizableString Caption {
			get {
				return _caption;
			}
			set {
				// Assignment merges the new string into the current one instead of replacing it,
				// so the constructor first creates an empty caption for later merges and resource
				// setup.
				_caption = LocalizableString.Merge(_caption, value);
			}
		}

		/// <summary>
		/// Returns description value localized for current culture.
		/// </summary>
		public LocalizableString Description {
			get {
				return _description;
			}
			set {
				// Assignment merges rather than replaces, as with Caption.
				_description = LocalizableString.Merge(_description, value);
			}
		}

		/// <summary>
		/// Type of the value stored in this value type.
		/// </summary>
		public Type ValueType {
			get;
			set;
		}

		/// <summary>
		/// Gets default value of the value type.
		/// </summary>
		public virtual object DefValue {
			get {
				return null;
			}
		}

		/// <summary>
		/// Indicates that value type has a link to another entity.
		/// </summary>
		public virtual bool IsLookup {
			get {
				return false;
			}
		}

		/// <summary>
		/// Indicates that value type has a link to many entities.
		/// </summary>
		public virtual bool IsMultiLookup {
			get {
				return false;
			}
		}

		/// <summary>
		/// Indicates that value has binary data.
		/// </summary>
		public virtual bool IsBinary {
			get {
				return false;
			}
		}

		/// <summary>
		/// Indicates to use DB settings of the client zone for encoding data.
		/// </summary>
		public virtual bool UseClientEncoding {
			get {
				return false;
			}
		}

		/// <summary>
		/// Indicates that value type must be converted for XML representation.
		/// </summary>
		public virtual bool UseConvertForXml {
			get {
				return false;
			}
		}

		/// <summary>
		/// Indicates that data value type is numeric.
		/// </summary>
		public virtual bool IsNumeric {
			get {
				return false;
			}
		}

		/// <summary>
		/// Indicates that data value type is safe.
		/// </summary>
		public virtual bool IsSecure {
			get {
				return false;
			}
		}

		/// <summary>
		/// Indicates that data value type is localizable text.
		/// </summary>
		public virtual bool IsLocalizableText {
			get {
				return false;
			}
		}

		/// <summary>
		/// Gets the data value type usage type.
		/// </summary>
		/// <value>The usage type.</value>
		public DesignModeUsageType UsageType {
			get {
				if (_isUsageTypeInitialized) {
					return _usageType;
				}
				// The result is cached after the first read, since the attribute of a type cannot
				// change.
				Type type = GetType();
				// The lookup does not inherit, so every concrete subclass needs its own
				// DesignModeClass attribute; without it the cast yields null and the next line
				// throws.
				var designModeClassAttribute = (DesignModeClassAttribute)Attribute.GetCustomAttribute(type, typeof(DesignModeClassAttribute), false);
				_usageType = designModeClassAttribute.UsageType;
				_isUsageTypeInitialized = true;
				return _usageType;
			}
		}

		/// <summary>
		/// Gets the data value type editor.
		/// </summary>
		/// <value>The editor.</value>
		public DataValueTypeEditor Editor {
			get {
				if (_isEditorInitialized) {
					return _editor;
				}
				// The editor is created once and cached; the flag, not a null check, marks it as
				// built, so a null editor is cached too.
				_editor = CreateDataValueTypeEditor();
				_isEditorInitialized = true;
				return _editor;
			}
		}

		/// <summary>
		/// Gets the name of the data value type in the client zone.
		/// </summary>
		/// <value>The name of the client data value type.</value>
		public virtual string ClientDataValueType {
			get {
				return "Norlelia.DataValueType.UNKNOWN";
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Creates the data value type editor.
		/// </summary>
		/// <returns>The data value type editor.</returns>
		protected abstract DataValueTypeEditor CreateDataValueTypeEditor();

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Gets the flag, whitch indicates that the value type is complex localizable.
		/// </summary>
		/// <param name="dataValueTypeUId">UI identifier of the value type.</param>
		/// <returns>Flag, wich indicates that the value type is complex localizable.</returns>
		internal static bool GetIsComplexLocalizableValueType(Guid dataValueTypeUId) {
			// Only these two type identifiers count as complex localizable; any other value,
			// including an empty Guid, returns false.
			return (dataValueTypeUId == LocalizableParameterValuesListDataValueTypeUId)
				|| (dataValueTypeUId == EntityColumnMappingCollectionDataValueTypeUId);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Determines whether the values the specified objects are of the same type.
		/// </summary>
		/// <param name="obj">Value of the object to compare.</param>
		/// <returns><b>true</b> if the values of the specified objects are of the same type.</returns>
		public override bool Equals(object obj) {
			if (obj == null) {
				return false;
			}
			// Equality is by runtime type only: two instances of the same class are equal whatever
			// their UId, Name, Size or bounds. GetHashCode follows the same rule, which keeps them
			// consistent.
			return obj.GetType() == GetType();
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current <see cref="T:System.Object" />.</returns>
		public override int GetHashCode() {
			// Hashes by runtime type to match Equals.
			return GetType().GetHashCode();
		}

		/// <summary>
		/// Validates specified value.
		/// </summary>
		/// <param name="columnValue">Column value.</param>
		/// <param name="validationMessages">Validation messages.</param>
		/// <returns>
		/// This method always returns <b>true</b>. This method need to be overloaded to implement value specific validation.
		/// </returns>
		public virtual bool Validate(EntityColumnValue columnValue, EntityValidationMessageCollection validationMessages) {
			return true;
		}

		/// <summary>
		/// Converts specified value to a format that can be stored in a database.
		/// </summary>
		/// <remarks>
		/// Use this method to convert values to a database specific data type format. The format is defined by specific
		/// values processing logic and distinct for: MS SQL, PostgreSQL and other databases.
		/// </remarks>
		/// <param name="userConnection">User connection.</param>
		/// <param name="value">Value to convert to a format youthat can be stored in a database.</param>
		/// <returns>Converted value.</returns>
		public virtual object GetValueForSave(UserConnection userConnection, object value) {
			// A null value is replaced by DefValue before conversion, so types whose DefValue is
			// not null never send null to the converter. In this base type DefValue is null, so
			// null still passes through.
			if (value == null) {
				value = DefValue;
			}
			return userConnection.DBTypeConverter.ValueToDBValue(value);
		}

		/// <summary>
		/// Transform value from database format to format expected by entity column.
		/// </summary>
		/// <remarks>The method does not process null values.</remarks>
		/// <param name="userConnection">User connection.</param>
		/// <param name="value">Value read from database.</param>
		/// <returns>Entity column value.</returns>
		public virtual object GetValueForLoad(UserConnection userConnection, object value) {
			// DBNull is turned into null and every other value is returned unchanged; derived
			// types replace this to convert values and substitute their defaults.
			if (!System.DBNull.Value.Equals(value)) {
				return value;
			} else {
				return null;
			}
		}

		/// <summary>
		/// Transform value from database format to format expected by entity column in case of displayed value.
		/// </summary>
		/// <remarks>The method does not process null values.</remarks>
		/// <param name="userConnection">User connection.</param>
		/// <param name="value">Value read from database.</param>
		/// <returns>Entity column value.</returns>
		public virtual object GetDisplayValueForLoad(UserConnection userConnection, object value) {
			return GetValueForLoad(userConnection, value);
		}

		/// <summary>
		/// Gets the displayed value of the entity column.
		/// </summary>
		/// <param name="column">Column of the entity schema which contains value.</param>
		/// <param name="value">Column value.</param>
		/// <returns>Displayed value.</returns>
		public virtual string GetColumnDisplayValue(EntitySchemaColumn column, object value) {
			return DataTypeUtilities.ValueAsType<string>(value);
		}

		#endregion

	}

	#endregion

	#region Class: DBDataValueType

	/// <summary>
	/// Provides functionality of the database data type of the information, which is displayed on the screen.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	public abstract class DBDataValueType : DataValueType
	{
		#region Fields: Private

		/// <summary>
		/// Indicates whether the <see cref="InitializeDBData"/> method has been called.
		/// </summary>
		private bool _isDBDataInitialized;

		/// <summary>
		/// Indicates whether the <see cref="IsBaseDBType"/> property has been initialized.
		/// </summary>
		private bool _isIsBaseDBTypeInitialized;

		/// <summary>
		/// Stores the value of the <see cref="IsBaseDBType"/> property.
		/// </summary>
		private bool _isBaseDBType;

		/// <summary>
		/// Stores the value of the <see cref="DBType"/> property.
		/// </summary>
		private DbType _dbType;

		/// <summary>
		/// Stores the value of the <see cref="DBSize"/> property.
		/// </summary>
		private int _dbSize;

		/// <summary>
		/// >Stores the value of the <see cref="DBPrecision"/> property.
		/// </summary>
		private int _dbPrecision;

		#endregion

		#region Constructors: Protected

		/// <summary>
		/// Initializes a new instance of the <see cref="DBDataValueType"/> class.
		/// </summary>
		/// <param name="dataValueTypeManager">The data value type manager.</param>
		protected DBDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Initializes data type data with information about database data type.
		/// </summary>
		/// <param name="dbEngine">The data base engine.</param>
		protected abstract void InitializeDBData(DBEngine dbEngine);

		#endregion

		#region Properties: Public

		/// <summary>
		/// Indicates whether the data type is a system data type of data base or is based on one.
		/// </summary>
		public bool IsBaseDBType {
			get {
				if (_isIsBaseDBTypeInitialized) {
					return _isBaseDBType;
				}
				// The attribute is looked up on the exact runtime type without inheritance, so a
				// subclass of a marked type reports false unless it carries the mark itself.
				_isBaseDBType = Attribute.GetCustomAttribute(GetType(), typeof(IsBaseDBTypeAttribute), false) != null;
				_isIsBaseDBTypeInitialized = true;
				return _isBaseDBType;
			}
		}

		/// <summary>
		/// Gets or sets the data type of the database.
		/// </summary>
		public DbType DBType {
			get {
				if (!_isDBDataInitialized) {
					// The first read of DBType, DBSize or DBPrecision fills all three from the
					// engine of the system user connection, so a value assigned through a setter
					// before that read is overwritten by InitializeDBData. The flag is set only
					// after the call succeeds, so a failed initialization is retried on the next
					// read.
					var dbEngine = DataValueTypeManager.Provider.AppConnection.SystemUserConnection.DBEngine;
					InitializeDBData(dbEngine);
					_isDBDataInitialized = true;
				}
				return _dbType;
			}
			set {
				_dbType = value;
			}
		}

		/// <summary>
		/// Gets or sets value of the data type size in database.
		/// </summary>
		public int DBSize {
			get {
				if (!_isDBDataInitialized) {
					// Same lazy initialization as DBType; any one of the three getters initializes
					// all three.
					var dbEngine = DataValueTypeManager.Provider.AppConnection.SystemUserConnection.DBEngine;
					InitializeDBData(dbEngine);
					_isDBDataInitialized = true;
				}
				return _dbSize;
			}
			set {
				_dbSize = value;
			}
		}

		/// <summary>
		/// Gets or sets value of the data type accuracy in database.
		/// </summary>
		public int DBPrecision {
			get {
				if (!_isDBDataInitialized) {
					// Same lazy initialization as DBType; any one of the three getters initializes
					// all three.
					var dbEngine = DataValueTypeManager.Provider.AppConnection.SystemUserConnection.DBEngine;
					InitializeDBData(dbEngine);
					_isDBDataInitialized = true;
				}
				return _dbPrecision;
			}
			set {
				_dbPrecision = value;
			}
		}

		/// <summary>
		/// Indicates that database object, which implements the given data type, must be restricted with IDENTITY keyword.
		/// </summary>
		public virtual bool IsDBLevelRequired {
			get {
				return false;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Gets the base database data type of this <see cref="DataValueType"/>.
		/// </summary>
		/// <returns>The base db type.</returns>
		public virtual DBDataValueType GetBaseDBType() {
			Type type = GetType();
			// Walks up from the actual type to the nearest class marked IsBaseDBType. For example,
			// Float1DataValueType has no mark, so the walk stops at FloatDataValueType. Reaching
			// DBDataValueType itself without a mark throws.
			while (Attribute.GetCustomAttribute(type, typeof(IsBaseDBTypeAttribute), false) == null) {
				if (type.BaseType == null || type.BaseType == typeof(DBDataValueType)) {
					throw new ItemNotFoundException(new LocalizableString("Norlelia.Core", "DBDataValueType.Exception.BaseDBTypeNotFound"), GetType().Name);
				}
				type = type.BaseType;
			}
			// The cast assumes the manager returns a DBDataValueType for the found type.
			return (DBDataValueType)DataValueTypeManager.GetDataValueTypeByType(type);
		}

		/// <summary>
		///  Builds SQL-code, which defines how to create described data value type in database.
		/// </summary>
		/// <param name="sb">The string builder containing the SQL string.</param>
		/// <param name="dbEngine">The data base engine.</param>
		public abstract void BuildSqlText(StringBuilder sb, DBEngine dbEngine);

		#endregion

	}

	#endregion

	#region Class: DBObjectNameDataValueType

	/// <summary>
	/// Provides the functionality of name of the database object data type.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	public class DBObjectNameDataValueType : DBDataValueType
	{
		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="DBObjectNameDataValueType"/> class.
		/// </summary>
		public DBObjectNameDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = new Guid("{0EAAA70F-2A5A-444e-BDF1-98B37895C820}");
			Name = "DBObjectName";
			Caption.SetResourceInfo("Norlelia.Core", "DBObjectNameDataValueType.Caption", true);
			ValueType = typeof(string);
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets the size of the database object name.
		/// </summary>
		public int Size {
			get {
				// A fixed size that cannot be changed per instance, unlike the text Size.
				return 30;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Creates the data value type editor.
		/// </summary>
		/// <returns>The data value type editor.</returns>
		protected override DataValueTypeEditor CreateDataValueTypeEditor() {
			return new DataValueTypeEditor("TextEdit", "textedit");
		}

		/// <summary>
		/// Initializes data type data with information about database data type.
		/// </summary>
		/// <param name="dbEngine">The data base engine.</param>
		protected override void InitializeDBData(DBEngine dbEngine) {
			dbEngine.InitializeDataValueDBData(this);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Builds SQL-code, which defines how to create described data value type in database.
		/// </summary>
		/// <param name="sb">The string builder containing SQL code.</param>
		/// <param name="dbEngine">The data base engine.</param>
		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			dbEngine.BuildDBObjectNameDataValueTypeSqlText(sb, this);
		}

		#endregion
	}

	#endregion

	#region Class: TextDataValueType

	/// <summary>
	/// Provides the functionality of the text type of the data, which are stored in database as character sequences.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	[IsBaseDBType]
	public class TextDataValueType : DBDataValueType
	{
		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="TextDataValueType"/> class.
		/// </summary>
		/// <param name="dataValueTypeManager">The data value type manager.</param>
		public TextDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = new Guid("{8B3F29BB-EA14-4ce5-A5C5-293A929B6BA2}");
			Name = "Text";
			Caption.SetResourceInfo("Norlelia.Core", "TextDataValueType.Caption", true);
			// A fixed default of 250 characters; the database column size is filled separately
			// through DBSize.
			Size = 250;
			IsUnicode = true;
			ValueType = typeof(string);
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets the name of the "data value type" in the client field.
		/// </summary>
		/// <value>The name of the data type value in the client module.</value>
		public override string ClientDataValueType {
			get {
				return "Norlelia.DataValueType.TEXT";
			}
		}

		/// <summary>
		/// Gets the default value of the data.
		/// </summary>
		public override object DefValue {
			get {
				return string.Empty;
			}
		}

		/// <summary>
		/// Returns a value which indicates how to encode data.
		/// </summary>
		public override bool UseClientEncoding {
			get {
				return true;
			}
		}

		/// <summary>
		/// Indicates that data type is localizable text.
		/// </summary>
		public override bool IsLocalizableText {
			get {
				return true;
			}
		}

		/// <summary>
		/// Gets or sets the data size.
		/// </summary>
		public int Size {
			get;
			set;
		}

		/// <summary>
		/// Indicates whether the text data stored in the database has the maximum size.
		/// </summary>
		public bool IsMaxSize {
			get;
			set;
		}

		/// <summary>
		/// Indicates whether the text data stored in the database is in multi-byte UNICODE.
		/// </summary>
		public bool IsUnicode {
			get;
			set;
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Creates the data value type editor.
		/// </summary>
		/// <returns>The data value type editor.</returns>
		protected override DataValueTypeEditor CreateDataValueTypeEditor() {
			return new DataValueTypeEditor("TextEdit", "textedit");
		}

		/// <summary>
		/// Initializes data type data with information about database data type.
		/// </summary>
		/// <param name="dbEngine">The data base engine.</param>
		protected override void InitializeDBData(DBEngine dbEngine) {
			dbEngine.InitializeDataValueDBData(this);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Builds SQL-code, which defines how to create described data value type in database.
		/// </summary>
		/// <param name="sb">The string builder containing the SQL string.</param>
		/// <param name="dbEngine">The data base engine.</param>
		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			dbEngine.BuildTextDataValueTypeSqlText(sb, this);
		}

		/// <summary>
		/// Transform value from database format to format expected by entity column.
		/// </summary>
		/// <remarks>The method does not process null values.</remarks>
		/// <param name="userConnection">User connection.</param>
		/// <param name="value">Value read from database.</param>
		/// <returns>Entity column value.</returns>
		public override object GetValueForLoad(UserConnection userConnection, object value) {
			if (!System.DBNull.Value.Equals(value)) {
				return value;
			} else {
				// DBNull loads as an empty string rather than null, so callers comparing against
				// null see a value after load.
				return DefValue;
			}
		}
		#endregion

	}

	#endregion

	#region Class: NumericDataValueType

	/// <summary>
	/// Provides functionality of the numeric type of the data stored in the database as a number.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	public abstract class NumericDataValueType : DBDataValueType
	{
		#region Fields: Private

		/// <summary>
		/// Stores the value of the <see cref="UseThousandSeparator"/> property.
		/// </summary>
		private bool _useThousandSeparator = true;

		#endregion

		#region Constructors: Protected

		/// <summary>
		/// Initializes a new instance of the <see cref="NumericDataValueType"/> class.
		/// </summary>
		/// <param name="dataValueTypeManager">The data value type manager.</param>
		protected NumericDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Indicates that database object, which implements the given data type, must be restricted with IDENTITY keyword.
		/// </summary>
		public override bool IsDBLevelRequired {
			get {
				return true;
			}
		}

		/// <summary>
		///  Indicates that data value type is numeric.
		/// </summary>
		public override bool IsNumeric {
			get {
				return true;
			}
		}

		/// <summary>
		/// Indicates whether values are checked against the minimum and maximum bounds.
		/// </summary>
		public bool UseValueBounds {
			get;
			set;
		}

		/// <summary>
		/// Indicates the need to use thousands separators.
		/// </summary>
		public virtual bool UseThousandSeparator {
			get {
				return _useThousandSeparator;
			}
			set {
				_useThousandSeparator = value;
			}
		}

		#endregion
	}

	#endregion

	#region Class: IntegerDataValueType

	/// <summary>
	/// Provides functionality of the data, which are represented as an integer.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.General)]
	[IsBaseDBType]
	public class IntegerDataValueType : NumericDataValueType
	{
		#region Fields: Private

		/// <summary>
		/// Stores the value of the <see cref="MinValue"/> property.
		/// </summary>
		private int _minValue = Int32.MinValue;

		/// <summary>
		/// Stores the value of the <see cref="MaxValue"/> property.
		/// </summary>
		private int _maxValue = Int32.MaxValue;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="IntegerDataValueType"/> class.
		/// </summary>
		/// <param name="dataValueTypeManager">The data value type manager.</param>
		public IntegerDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			// The hexadecimal digits match the integer identifier in the base class; Guid parsing
			// ignores case, so both give the same value.
			UId = new Guid("{6B6B74E2-820D-490e-A017-2B73D4CCF2B0}");
			Name = "Integer";
			Caption.SetResourceInfo("Norlelia.Core", "IntegerDataValueType.Caption", true);
			ValueType = typeof(int);
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets the name of the "data value type" in the client field.
		/// </summary>
		/// <value>The name of the data type value in the client module.</value>
		public override string ClientDataValueType {
			get {
				return "Norlelia.DataValueType.INTEGER";
			}
		}

		/// <summary>
		/// Gets the default value of the data.
		/// </summary>
		public override object DefValue {
			get {
				return 0;
			}
		}

		/// <summary>
		/// Gets or sets the minimum allowed value.
		/// </summary>
		public virtual int MinValue {
			get { 
				return _minValue;
			}
			set {
				_minValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum allowed value.
		/// </summary>
		public virtual int MaxValue {
			get { 
				return _maxValue;
			}
			set {
				_maxValue = value;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Creates the data value type editor.
		/// </summary>
		/// <returns>The data value type editor.</returns>
		protected override DataValueTypeEditor CreateDataValueTypeEditor() {
			return new DataValueTypeEditor("IntegerEdit", "integeredit");
		}

		/// <summary>
		/// Initializes data type data with information about database data type.
		/// </summary>
		/// <param name="dbEngine">The data base engine.</param>
		protected override void InitializeDBData(DBEngine dbEngine) {
			dbEngine.InitializeDataValueDBData(this);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Builds SQL-code, which defines how to create described data value type in database.
		/// </summary>
		/// <param name="sb">The string builder containing the SQL string.</param>
		/// <param name="dbEngine">The data base engine.</param>
		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			dbEngine.BuildIntegerDataValueTypeSqlText(sb, this);
		}

		/// <summary>
		/// Validates specified value.
		/// </summary>
		/// <param name="columnValue">The column value.</param>
		/// <param name="validationMessages">The validation messages.</param>
		/// <returns><b>true</b> if the column is valid; <b>false</b> otherwise.</returns>
		public override bool Validate(EntityColumnValue columnValue, EntityValidationMessageCollection validationMessages) {
			// With bounds off, every value passes, whatever MinValue and MaxValue hold.
			if (!UseValueBounds) {
				return true;
			}
			// The cast assumes the column holds a boxed int; a null or other boxed type throws
			// here. Bounds are inclusive: a value equal to MinValue or MaxValue passes.
			var value = (int)columnValue.Value;
			// Only the first failed bound is reported; the minimum is checked before the maximum,
			// so at most one message is added per call.
			if (value < MinValue) {
				string message = string.Format(new LocalizableString("Norlelia.Core", "Common.Exception.DataValueTypeValueMustBeGreater"), columnValue.Column.Name, MinValue);
				validationMessages.Add(new EntityValidationMessage() { Column = columnValue.Column, Text = message });
				return false;
			}
			if (value > MaxValue) {
				string message = string.Format(new LocalizableString("Norlelia.Core", "Common.Exception.DataValueTypeValueMustBeLess"), columnValue.Column.Name, MaxValue);
				validationMessages.Add(new EntityValidationMessage() { Column = columnValue.Column, Text = message });
				return false;
			}
			return true;
		}


		/// <summary>
		/// Transform value from database format to format expected by entity column.
		/// </summary>
		/// <remarks>The method does not process null values.</remarks>
		/// <param name="userConnection">User connection.</param>
		/// <param name="value">Value read from database.</param>
		/// <returns>Entity column value.</returns>
		public override object GetValueForLoad(UserConnection userConnection, object value) {
			if (!System.DBNull.Value.Equals(value)) {
				// DBNull is mapped to 0, so a loaded column never holds null and a missing value
				// cannot be told from zero.
				return userConnection.DBTypeConverter.DBValueToInt(value);
			} else {
				return DefValue;
			}
		}

		/// <summary>
		/// Gets the displayed value of the entity column.
		/// </summary>
		/// <param name="column">The column of the entity schema which contains value.</param>
		/// <param name="value">The column value.</param>
		/// <returns>The displayed value.</returns>
		public override string GetColumnDisplayValue(EntitySchemaColumn column, object value) {
			// A null value displays as an empty string rather than the default 0.
			if (value == null) {
				return string.Empty;
			}
			if (!UseThousandSeparator) {
				// Without separators the invariant culture is used, so the text has no grouping
				// and the minus sign is always the invariant one.
				return ((int)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			// The "#,0" format groups digits by the current culture and always shows at least one
			// digit, so 0 displays as "0" and 1234567 as "1,234,567" in an en-US culture.
			return ((int)value).ToString("#,0", System.Globalization.CultureInfo.CurrentCulture);
		}

		#endregion
	}

	#endregion

	#region Class: FloatDataValueType

	/// <summary>
	/// Provides functionality of the data type, which is represented as a floating-point number.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	[IsBaseDBType]
	public class FloatDataValueType : NumericDataValueType
	{
		#region Fields: Private

		/// <summary>
		/// Indicates whether the value mask has been initialized.
		/// </summary>
		private bool _isValueMaskInitialized;

		/// <summary>
		/// Stores the format mask used to display values.
		/// </summary>
		private string _valueMask;

		/// <summary>
		/// Stores the value of the <see cref="Precision"/> property.
		/// </summary>
		private int _precision;

		/// <summary>
		/// Stores the value of the <see cref="UseThousandSeparator"/> property.
		/// </summary>
		private bool _useThousandSeparator = true;

		/// <summary>
		/// Stores the value of the <see cref="MinValue"/> property.
		/// </summary>
		private decimal _minValue = decimal.MinValue;

		/// <summary>
		/// Stores the value of the <see cref="MaxValue"/> property.
		/// </summary>
		private decimal _maxValue = decimal.MaxValue;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="FloatDataValueType"/> class.
		/// </summary>
		/// <param name="dataValueTypeManager">The data value type manager.</param>
		public FloatDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = new Guid("{57EE4C31-5EC4-45FA-B95D-3A2868AA89A8}");
			Name = "Float";
			Caption.SetResourceInfo("Norlelia.Core", "FloatDataValueType.Caption", true);
			// Size and Precision default to 18 and 2 for this type; derived types change Precision
			// after this constructor has run.
			Size = 18;
			// Goes through the property so the mask flag is reset; the base constructor runs
			// before this, so derived constructors can override it afterwards.
			Precision = 2;
			ValueType = typeof(decimal);
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets the name of the "data value type" in the client field.
		/// </summary>
		/// <value>The name of the data type value in the client module.</value>
		public override string ClientDataValueType {
			get {
				return "Norlelia.DataValueType.FLOAT";
			}
		}

		/// <summary>
		/// Gets the default value of the data.
		/// </summary>
		public override object DefValue {
			get {
				return decimal.Zero;
			}
		}

		/// <summary>
		/// Gets or sets the account need to use a separator on thousands to display a value.
		/// </summary>
		public override bool UseThousandSeparator {
			get {
				return _useThousandSeparator;
			}
			set {
				// Clearing the flag forces GetColumnDisplayValue to rebuild the mask with or
				// without the group separator.
				_useThousandSeparator = value;
				_isValueMaskInitialized = false;
			}
		}

		/// <summary>
		/// Gets or sets the minimum allowed value.
		/// </summary>
		public virtual decimal MinValue {
			get { 
				return _minValue;
			}
			set {
				_minValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum allowed value.
		/// </summary>
		public virtual decimal MaxValue {
			get { 
				return _maxValue;
			}
			set {
				_maxValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the actual data size to display.
		/// </summary>
		public int Size {
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the accuracy of the decimal data.
		/// </summary>
		public int Precision {
			get {
				return _precision;
			}
			set {
				_precision = value;
				// Clearing the flag forces the mask to be rebuilt with the new number of decimal
				// places.
				_isValueMaskInitialized = false;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Creates the data value type editor.
		/// </summary>
		/// <returns>The data value type editor.</returns>
		protected override DataValueTypeEditor CreateDataValueTypeEditor() {
			return new DataValueTypeEditor("FloatEdit", "floatedit");
		}

		/// <summary>
		/// Initializes data type data with information about database data type.
		/// </summary>
		/// <param name="dbEngine">The data base engine.</param>
		protected override void InitializeDBData(DBEngine dbEngine) {
			dbEngine.InitializeDataValueDBData(this);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Builds SQL-code, which defines how to create described data value type in database.
		/// </summary>
		/// <param name="sb">The string builder containing the SQL string.</param>
		/// <param name="dbEngine">The data base engine.</param>
		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			dbEngine.BuildFloatDataValueTypeSqlText(sb, this);
		}

		/// <summary>
		/// Validates specified value.
		/// </summary>
		/// <param name="columnValue">The column value.</param>
		/// <param name="validationMessages">The validation messages.</param>
		/// <returns><b>true</b> if the column is valid; <b>false</b> otherwise.</returns>
		public override bool Validate(EntityColumnValue columnValue, EntityValidationMessageCollection validationMessages) {
			// With bounds off, every value passes, whatever MinValue and MaxValue hold.
			if (!UseValueBounds) {
				return true;
			}
			// The cast assumes the column holds a boxed decimal; null or a double throws here.
			// Bounds are inclusive, and the default bounds are the full decimal range.
			var value = (decimal)columnValue.Value;
			if (value < MinValue) {
				string message = string.Format(new LocalizableString("Norlelia.Core", "Common.Exception.DataValueTypeValueMustBeGreater"), columnValue.Column.Name, MinValue);
				validationMessages.Add(new EntityValidationMessage() { Column = columnValue.Column, Text = message });
				return false;
			}
			if (value > MaxValue) {
				string message = string.Format(new LocalizableString("Norlelia.Core", "Common.Exception.DataValueTypeValueMustBeLess"), columnValue.Column.Name, MaxValue);
				validationMessages.Add(new EntityValidationMessage() { Column = columnValue.Column, Text = message });
				return false;
			}
			return true;
		}

		/// <summary>
		/// Transform value from database format to format expected by entity column.
		/// </summary>
		/// <remarks>The method does not process null values.</remarks>
		/// <param name="userConnection">User connection.</param>
		/// <param name="value">Value read from database.</param>
		/// <returns>Entity column value.</returns>
		public override object GetValueForLoad(UserConnection userConnection, object value) {
			if (!System.DBNull.Value.Equals(value)) {
				// DBNull is mapped to decimal zero, so a loaded column never holds null and a
				// missing value cannot be told from zero.
				return userConnection.DBTypeConverter.DBValueToDecimal(value);
			} else {
				return DefValue;
			}
		}

		/// <summary>
		/// Gets the displayed value of the entity column.
		/// </summary>
		/// <param name="column">The column of the entity schema which contains value.</param>
		/// <param name="value">The column value.</param>
		/// <returns>The displayed value.</returns>
		public override string GetColumnDisplayValue(EntitySchemaColumn column, object value) {
			if (value == null) {
				return string.Empty;
			}
			if (!_isValueMaskInitialized) {
				// The mask is built once and reused until Precision or UseThousandSeparator
				// changes, since both setters clear the initialized flag. For example, with the
				// separator on and Precision 2 the mask is "#,0.00", so 1234.5 shows as "1,234.50"
				// in an en-US culture; with the separator off and Precision 0 the mask is "0." and
				// the value is rounded to a whole number with no decimal point shown.
				_valueMask = _useThousandSeparator ? "#,0." : "0.";
				// With Precision zero or negative no digits follow the point, and the trailing
				// point in the mask produces no visible separator.
				if (_precision > 0) {
					for (int i = 1; i <= _precision; i++) {
						_valueMask += "0";
					}
				}
				_isValueMaskInitialized = true;
			}
			// The current culture picks the group and decimal separators, so the same value
			// displays differently per user culture. The cast throws when the value is not a boxed
			// decimal.
			return ((decimal)value).ToString(_valueMask, System.Globalization.CultureInfo.CurrentCulture);
		}

		#endregion
	}

	#endregion

	#region Class: Float1DataValueType

	/// <summary>
	/// Provides functionality of the type of data, which is represented as a floating point number with one significant digit after the decimal point.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.Advanced)]
	public class Float1DataValueType : FloatDataValueType
	{
		#region Constructors: Public

		/// <summary>
		///  Initializes a new instance of the <see cref="Float1DataValueType"/> class.
		/// </summary>
		/// <param name="dataValueTypeManager">The data value type manager.</param>
		public Float1DataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = new Guid("{07BA84CE-0BF7-44B4-9F2C-7B15032EB98C}");
			Name = "Float1";
			Caption.SetResourceInfo("Norlelia.Core", "Float1DataValueType.Caption", true);
			// Setting Precision after the base constructor overrides the base value of 2 and
			// resets the cached mask, so values display with one decimal place. Size stays 18 from
			// the base.
			Precision = 1;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets the name of the "data value type" in the client field.
		/// </summary>
		/// <value>The name of the data type value in the client module.</value>
		public override string ClientDataValueType {
			get {
				return "Norlelia.DataValueType.FLOAT";
			}
		}

		#endregion
	}

	#endregion
}
