/*
 * Holds one system setting's definition and keeps two companion sets of data in step with it: a
 * SysSettingsValue record for the default value, and a list of reference schemas. Both are loaded
 * by the Loaded handler and written by the Inserted and Updated handlers that the constructors
 * subscribe. Static helpers find a setting by Code and hand value writes to SysSettingsValue.
 * Reads go to UserConnection. The InsertToDB, UpdateInDB and Delete overrides drop cached entries
 * after a successful write. Insert and update also refuse SSP connections.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Data;
	using System.IO;
	using System.Security;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.OperationLog;
	using Norlelia.Core.Store;

	public class SysSettings : SysCodeLookup
	{
		#region Fields: Private

		/// <summary>
		/// Companion record for the default value. LoadDefValue fills it, InsertSettingsDefInfo
		/// binds it to the new setting, and UpdateDefValue saves it.
		/// </summary>
		private readonly SysSettingsValue _settingsDefValue;
		/// <summary>
		/// Set by the DefValue setter and cleared after the insert-time save. UpdateDefValue saves
		/// the companion record only while this is true.
		/// </summary>
		private bool _isDefValueChanged;
		/// <summary>
		/// Schema that LoadDefValue uses to build the select for this setting's reference schemas.
		/// </summary>
		private readonly EntitySchema _sysSettingsReferenceSchema;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// The handlers subscribed here do all persistence of the default value and reference
		/// schemas. Without them, those pieces are never loaded or saved alongside the entity row.
		/// </summary>
		public SysSettings(UserConnection userConnection)
			: base (userConnection) {
			SchemaName = "SysSettings";
			_settingsDefValue = new SysSettingsValue(userConnection);
			_sysSettingsReferenceSchema = EntitySchemaManager.GetInstanceByName("SysSettingsReferenceSchema");
			Loaded += LoadDefValue;
			Inserted += InsertSettingsDefInfo;
			Updated += UpdateDefValue;
		}

		/// <summary>
		/// Copies the default-value record through the SysSettingsValue copy constructor. The
		/// reference-schema list is not taken over; it is created again lazily on first access.
		/// </summary>
		public SysSettings(SysSettings source)
			: base(source) {
			_settingsDefValue = new SysSettingsValue(source._settingsDefValue);
			_sysSettingsReferenceSchema = EntitySchemaManager.GetInstanceByName("SysSettingsReferenceSchema");
			Loaded += LoadDefValue;
			Inserted += InsertSettingsDefInfo;
			Updated += UpdateDefValue;
		}

		#endregion

		#region Properties: Internal

		/// <summary>
		/// A separate flag is used so that a resolved type is cached even if the manager returns
		/// null; the ValueTypeName setter resets both fields.
		/// </summary>
		private bool _isDBDataValueTypeInitialized;
		private DBDataValueType _dbDataValueType;

		internal DBDataValueType DBDataValueType {
			get {
				if (_isDBDataValueTypeInitialized) {
					return _dbDataValueType;
				}
				// Resolved by name from the connection's DataValueTypeManager. The cast throws if
				// the result is not a DBDataValueType.
				_dbDataValueType = (DBDataValueType)UserConnection.DataValueTypeManager.GetInstanceByName(ValueTypeName);
				_isDBDataValueTypeInitialized = true;
				return _dbDataValueType;
			}
		}

		private string _valueFieldName;
		internal string ValueFieldName {
			get {
				if (!string.IsNullOrEmpty(_valueFieldName)) {
					return _valueFieldName;
				}
				// Built from the base DB type's name plus the suffix "Value". A base type named
				// Integer, for example, gives IntegerValue, one of the value columns mapped in
				// LoadDefValue. An empty cached string counts as not cached.
				_valueFieldName = DBDataValueType.GetBaseDBType().Name + "Value";
				return _valueFieldName;
			}
		}

		#endregion

		#region Properties: Public

		public string ValueTypeName {
			get {
				return GetTypedColumnValue<string>("ValueTypeName");
			}
			set {
				SetColumnValue("ValueTypeName", value);
				// The cached type and field name are dropped only when the new name differs from
				// the column's old value. That way DefValue reads and writes the column that
				// matches the new type.
				if (!string.Equals(GetTypedOldColumnValue<string>("ValueTypeName"), value)) {
					_valueFieldName = null;
					_isDBDataValueTypeInitialized = false;
					_dbDataValueType = null;
				}
			}
		}

		public bool IsLookupType {
			get {
				return DBDataValueType.IsLookup;
			}
		}

		public Guid SysFolderId {
			get {
				return GetTypedColumnValue<Guid>("SysFolderId");
			}
			set {
				SetColumnValue("SysFolderId", value);
				// Clears the cached folder so the next SysFolder read resolves it again for the
				// new id.
				_sysFolder = null;
			}
		}

		public string SysFolderName {
			get {
				return GetTypedColumnValue<string>("SysFolderName");
			}
			set {
				SetColumnValue("SysFolderName", value);
				// Keeps an already resolved folder's name in step; an unresolved folder is left to
				// load lazily.
				if (_sysFolder != null) {
					_sysFolder.Name = value;
				}
			}
		}

		private SysSettingsFolder _sysFolder;
		public SysSettingsFolder SysFolder {
			get {
				// Returns null when the lookup entity is not a SysSettingsFolder.
				return _sysFolder ??
					(_sysFolder = LookupColumnEntities.GetEntity("SysFolder") as SysSettingsFolder);
			}
		}

		public bool IsPersonal {
			get {
				return GetTypedColumnValue<bool>("IsPersonal");
			}
			set {
				SetColumnValue("IsPersonal", value);
			}
		}

		public bool IsCacheable {
			get {
				return GetTypedColumnValue<bool>("IsCacheable");
			}
			set {
				SetColumnValue("IsCacheable", value);
			}
		}

		public Guid ReferenceSchemaUId {
			get {
				return GetTypedColumnValue<Guid>("ReferenceSchemaUId");
			}
			set {
				SetColumnValue("ReferenceSchemaUId", value);
			}
		}

		public bool IsSSPAvailable {
			get {
				return GetTypedColumnValue<bool>("IsSSPAvailable");
			}
			set {
				SetColumnValue("IsSSPAvailable", value);
			}
		}

		private SysSettingsReferenceSchemaCollection _referenceSchemaList;

		public SysSettingsReferenceSchemaCollection ReferenceSchemaList {
			get {
				if (_referenceSchemaList != null) {
					return _referenceSchemaList;
				}
				// The back-reference ties each collection to this setting. The change subscription
				// lets list edits alone mark the entity as changed.
				_referenceSchemaList = new SysSettingsReferenceSchemaCollection(UserConnection) {
					ParentSysSettings = this
				};
				_referenceSchemaList.CollectionChanged += OnReferenceSchemaListChanged;
				return _referenceSchemaList;
			}
		}

		public bool HasReferenceSchemaList {
			get {
				// Reads only the field, so checking never creates the list.
				return _referenceSchemaList != null && _referenceSchemaList.Count > 0;
			}
		}

		public object DefValue {
			get {
				// Reads whichever value column ValueFieldName selects. Only SecureText goes
				// through GetValueForLoad; all other types come back as stored.
				var value = _settingsDefValue.GetColumnValue(ValueFieldName);
				if (ValueTypeName != "SecureText") {
					return value;
				}
				return DBDataValueType.GetValueForLoad(UserConnection, value);
			}
			set {
				if (string.CompareOrdinal(ValueTypeName, "Binary") == 0) {
					// Binary settings require a Stream; any other non-null value fails the cast
					// with InvalidCastException.
					_settingsDefValue.SetStreamValue(ValueFieldName, (Stream)value);
				} else if (ValueTypeName == "SecureText") {
					_settingsDefValue.SetColumnValue(ValueFieldName,
						DBDataValueType.GetValueForSave(UserConnection, value));
				} else {
					_settingsDefValue.SetColumnValue(ValueFieldName, value);
				}
				// Only a NotSet state is promoted to Changed, so a state already set, such as a
				// new entity's, is kept.
				if (StoringState == StoringObjectState.NotSet) {
					StoringState = StoringObjectState.Changed;
				}
				_isDefValueChanged = true;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Applies the same NotSet-to-Changed rule as the DefValue setter, for any add, remove or
		/// clear on the reference-schema list.
		/// </summary>
		private void OnReferenceSchemaListChanged(object sender, NotifyCollectionChangedEventArgs e) {
			if (StoringState == StoringObjectState.NotSet) {
				StoringState = StoringObjectState.Changed;
			}
		}

		private void LoadDefValue(object sender, EntityAfterLoadEventArgs e) {
			// Maps the loaded row onto the companion record. The setting's Id goes into
			// SysSettingsId, and the row's SettingsValueId goes into the record's own Id.
			var columnMap = new EntitySchemaColumnMap {
				{ "SysSettingsId", "Id" },
				{ "Id", "SettingsValueId" },
				{ "SysAdminUnitId", "SysAdminUnitId" },
				{ "IsDef", "IsDef" },
				{ "TextValue", "TextValue" },
				{ "IntegerValue", "IntegerValue" },
				{ "FloatValue", "FloatValue" },
				{ "BooleanValue", "BooleanValue" },
				{ "DateTimeValue", "DateTimeValue" },
				{ "GuidValue", "GuidValue" },
				{ "BinaryValue", "BinaryValue" }
			};
			_settingsDefValue.Load(e.DataSource, columnMap);
			// CreateSelect replaces columnMap through its out parameter, so the map is reused here
			// for the reference-schema rows.
			Select query = _sysSettingsReferenceSchema.CreateSelect(UserConnection, true, out columnMap);
			query.Where("SysSettingsId").IsEqual(Column.Parameter(Id));
			// Clearing first stops repeated loads from stacking duplicates. Touching the property
			// here also creates the list, so every loaded setting rewrites its reference schemas
			// in UpdateDefValue.
			ReferenceSchemaList.Clear();
			using (var dbExecutor = UserConnection.EnsureDBConnection()) {
				using (var dr = query.ExecuteReader(dbExecutor)) {
					while (dr.Read()) {
						var referenceSchema = new SysSettingsReferenceSchema(UserConnection);
						referenceSchema.Load(dr, columnMap);
						ReferenceSchemaList.AddReferenceSchema(referenceSchema);
					}
				}
			}
		}

		/// <summary>
		/// With the flag set, every stored reference-schema row for this setting is deleted before
		/// the list is saved again. Insert passes false because nothing is stored yet.
		/// </summary>
		private void SaveReferenceSchemaList(bool deleteExistedReferenceSchemas = false) {
			if (deleteExistedReferenceSchemas) {
				new Delete(UserConnection)
					.From("SysSettingsReferenceSchema")
					.Where("SysSettingsId").IsEqual(Column.Parameter(Id))
					.Execute();
			}
			foreach (var referenceSchema in ReferenceSchemaList) {
				referenceSchema.Save();
			}
		}

		private void InsertSettingsDefInfo(object sender, EntityAfterEventArgs e) {
			// Runs after the setting row exists, so Id is valid. The current user is recorded as a
			// grantor before the default value is saved.
			new SysSettingsGrantor(UserConnection) {
				SysSettingsId = Id,
				SysAdminUnitId = UserConnection.CurrentUser.Id
			}.Save();
			_settingsDefValue.SysSettingsId = Id;
			// The default value is bound to the root admin unit group and flagged IsDef, with
			// Position set to int.MaxValue.
			_settingsDefValue.SysAdminUnitId = UserConnection.RootAdminUnitGroupId;
			_settingsDefValue.IsDef = true;
			_settingsDefValue.Position = int.MaxValue;
			_settingsDefValue.Save();
			// Reset so that a later update does not save the default again unless DefValue is set
			// anew.
			_isDefValueChanged = false;
			if (HasReferenceSchemaList) {
				SaveReferenceSchemaList();
			}
		}

		private void UpdateDefValue(object sender, EntityAfterEventArgs e) {
			// The reference schemas are rewritten whenever the list exists, even unchanged, before
			// and apart from the default-value check.
			if (_referenceSchemaList != null) {
				SaveReferenceSchemaList(true);
			}
			if (!_isDefValueChanged) {
				return;
			}
			var oldValue = (object)null;
			// Finds the first changed Data column to log its old value. If TextValue changed, its
			// old text is logged. If the first such column is Binary, oldValue stays null.
			// Non-data columns are skipped.
			foreach (var columnValue in _settingsDefValue.GetChangedColumnValues()) {
				if (columnValue.Column.UsageType != EntitySchemaColumnUsageType.Data) {
					continue;
				}
				if (columnValue.Column.DataValueType.Name == "Binary") {
					break;
				}
				oldValue = _settingsDefValue.GetTypedOldColumnValue<object>(columnValue.Column.Name);
				break;
			}
			_settingsDefValue.Save();
			OperationLogger.Instance.LogSettingsEdit(UserConnection, this, oldValue);
			// Dropping this code's cached value makes later reads pick up the saved default.
			UserConnection.ResetSettingsCache(Code);
		}
		
		private void ResetSSPAvailableSettingsCache() {
			// Removes the cached "SSPAvailableSettings" entry through local caching after any
			// insert, update or delete of a setting.
			UserConnection.ApplicationCache.WithLocalCaching().Remove("SSPAvailableSettings");
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// For non-personal settings only. An unknown code throws ItemNotFoundException, and a
		/// personal setting throws SecurityException.
		/// </summary>
		public static void SetValue(UserConnection userConnection, Guid adminUnitId, string code, object value) {
			var settings = new SysSettings(userConnection);
			if (!settings.FetchFromDB("Code", code)) {
				throw new ItemNotFoundException(string.Format(new LocalizableString(
							"Norlelia.Core", "SysSettings.Exception.Settings.ByCodeNotFound"), code));
			}
			if (settings.IsPersonal) {
				throw new SecurityException(string.Format(new LocalizableString(
					"Norlelia.Core", "SysSettings.Exception.Settings.IsPersonal"), settings.Name));
			}
			SysSettingsValue.SetValue(userConnection, adminUnitId, settings, value);
		}

		/// <summary>
		/// The personal counterpart: always writes for the current user, and rejects non-personal
		/// settings.
		/// </summary>
		public static void SetValue(UserConnection userConnection, string code, object value) {
			var settings = new SysSettings(userConnection);
			if (!settings.FetchFromDB("Code", code)) {
				throw new ItemNotFoundException(string.Format(new LocalizableString(
							"Norlelia.Core", "SysSettings.Exception.Settings.ByCodeNotFound"), code));
			}
			if (!settings.IsPersonal) {
				throw new SecurityException(string.Format(new LocalizableString(
					"Norlelia.Core", "SysSettings.Exception.Settings.IsNotPersonal"), settings.Name));
			}
			SysSettingsValue.SetValue(userConnection, userConnection.CurrentUser.Id, settings, value);
		}

		/// <summary>
		/// Writes the default value whatever the IsPersonal flag.
		/// </summary>
		public static void SetDefValue(UserConnection userConnection, string code, object value) {
			var settings = new SysSettings(userConnection);
			if (!settings.FetchFromDB("Code", code)) {
				throw new ItemNotFoundException(string.Format(new LocalizableString(
							"Norlelia.Core", "SysSettings.Exception.Settings.ByCodeNotFound"), code));
			}
			SysSettingsValue.SetDefValue(userConnection, settings, value);
		}

		public static void DeleteByCode(UserConnection userConnection, string settingsCode) {
			// Deletes by code with a direct query, so no entity events or the Delete override run.
			var deleteSettingsQuery = new Delete(userConnection)
				.From("SysSettings")
				.Where("Code").IsEqual(Column.Parameter(settingsCode));
			var deleted = deleteSettingsQuery.Execute();
			// Zero affected rows means no setting had this code.
			if (deleted == 0) {
				throw new ItemNotFoundException(string.Format(new LocalizableString(
							"Norlelia.Core", "SysSettings.Exception.Settings.ByCodeNotFound"), settingsCode));
			}
			var currentAllCacheableSettingsValues = userConnection.CurrentAllCacheableSysSettingsValues;
			// The dictionary is assigned back only when the code was actually in it.
			if (currentAllCacheableSettingsValues != null && currentAllCacheableSettingsValues.Remove(settingsCode)) {
				userConnection.CurrentAllCacheableSysSettingsValues = currentAllCacheableSettingsValues;
			}
		}

		/// <summary>
		/// These readers only forward to UserConnection and add no checks of their own.
		/// </summary>
		public static bool GetValueExists(UserConnection userConnection, string code) {
			return userConnection.GetSettingsValueExists(code);
		}

		public static T GetValue<T>(UserConnection userConnection, string code, T defaultValue) {
			return userConnection.GetSettingsValue(code, defaultValue);
		}

		public static object GetValue(UserConnection userConnection, string code) {
			return userConnection.GetSettingsValue(code);
		}

		public static object GetValue(UserConnection userConnection, Guid adminUnitId, string code) {
			return userConnection.GetSettingsValue(adminUnitId, code);
		}

		public static bool TryGetValue(UserConnection userConnection, string code, out object value) {
			return userConnection.TryGetSettingsValue(code, out value);
		}

		public static bool TryGetValueFromCache(UserConnection userConnection, string code, out object value) {
			return userConnection.TryGetSettingsValueFromCache(code, out value);
		}
		
		public override object Clone() {
			return new SysSettings(this);
		}

		public override bool InsertToDB(bool skipLookupColumnValues = false, bool validateRequired = true) {
			// SSP connections may not create settings. The SSP cache is cleared only when the
			// insert succeeded.
			if (UserConnection is SSPUserConnection) {
				throw new SecurityException(new LocalizableString(
					"Norlelia.Core", "SysSettings.Exception.CannotChangeValue.SSPUser"));
			}
			bool isInsert = base.InsertToDB(skipLookupColumnValues, validateRequired);
			if (isInsert) {
				ResetSSPAvailableSettingsCache();
			}
			return isInsert;
		}

		public override bool UpdateInDB(bool validateRequired = true) {
			if (UserConnection is SSPUserConnection) {
				throw new SecurityException(new LocalizableString(
					"Norlelia.Core", "SysSettings.Exception.CannotChangeValue.SSPUser"));
			}
			bool isUpdated = base.UpdateInDB(validateRequired);
			if (!isUpdated) {
				return false;
			}
			ResetSSPAvailableSettingsCache();
			// An unloaded IsCacheable column counts as cacheable. Only a loaded false value skips
			// the settings-cache reset.
			if (GetIsColumnValueLoaded("IsCacheable") && !IsCacheable) {
				return true;
			}
			UserConnection.ResetSettingsCache(Code);
			// The new default is pushed to GlobalAppSettings only when it is an int; other types
			// leave the global timeout as it was.
			if (Code == "UserSessionTimeout" && DefValue is int) {
				GlobalAppSettings.UserSessionTimeout = (int)DefValue;
			}
			return true;
		}

		public override bool Delete(object keyValue) {
			// Unlike insert and update, deleting has no SSP-connection check.
			bool isDeleted = base.Delete(keyValue);
			if (isDeleted) {
				ResetSSPAvailableSettingsCache();
			}
			return isDeleted;
		}

		#endregion

		#region Methods: Public

		public void SetValue(Guid adminUnitId, object value) {
			// Instance form of the static per-admin-unit SetValue, using this already loaded
			// setting.
			if (IsPersonal) {
				throw new SecurityException(string.Format(new LocalizableString(
					"Norlelia.Core", "SysSettings.Exception.Settings.IsPersonal"), Name));
			}
			SysSettingsValue.SetValue(UserConnection, adminUnitId, this, value);
		}

		public void SetValue(object value) {
			if (!IsPersonal) {
				throw new SecurityException(string.Format(new LocalizableString(
					"Norlelia.Core", "SysSettings.Exception.Settings.IsNotPersonal"), Name));
			}
			SysSettingsValue.SetValue(UserConnection, UserConnection.CurrentUser.Id, this, value);
		}

		public object GetValue() {
			// Reads through UserConnection by Code, not from the loaded default record, so the
			// result can differ from DefValue.
			return UserConnection.GetSettingsValue(Code);
		}

		#endregion
	}
}
