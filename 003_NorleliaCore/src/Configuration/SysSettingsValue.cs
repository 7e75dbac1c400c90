/*
 * Defines the table of per-admin-unit and default values for system settings, and writes those
 * values. SysSettingsValueSchema adds two indexed lookup columns and one value column for each
 * data type. SetValue and SetDefValue each follow the same order: load the matching row or create
 * a new one, fill in the key columns if the row is new, write the value, save, and then drop the
 * cached values for the setting's code. Only the column named by the setting's ValueFieldName is
 * written, so the other value columns of a row stay as they were.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: SysSettingsValueSchema

	/// <exclude/>
	public class SysSettingsValueSchema : SysBaseEntitySchema
	{

		#region Constructors: Public

		public SysSettingsValueSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysSettingsValueSchema(SysSettingsValueSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new Guid("{951B2BBB-0BA3-4049-9A29-B5D4C0B6D50F}");
			Name = "SysSettingsValue";
			ParentSchemaUId = Constants.SysBaseEntitySchemaUId;
		}

		/// <summary>
		/// The value columns are parallel, with one per base data type. SetSettingsValue chooses
		/// among them only through settings.ValueFieldName, so a setting's ValueFieldName must name
		/// one of the columns added here.
		/// </summary>
		protected override void InitializeColumns() {
			base.InitializeColumns();
			Columns.Add(CreateLookupColumn("SysSettings", "{27AEADD6-D508-4572-8061-5B55B667C902}",
				"{4c1b54f1-1015-4122-bf42-d27913b9c67f}"));
			Columns.Add(CreateLookupColumn("SysAdminUnit", "{84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C}",
				"{17114a20-d2b0-4f4d-ac1c-f3deea899b38}"));
			Columns.Add(CreateColumn("IsDef", "Boolean", "{a7aae206-c408-42bb-87b2-5594774860a2}"));
			Columns.Add(CreateColumn("Position", "Integer", "{0f5920fa-6a38-498f-af5a-42032ff78401}"));
			Columns.Add(CreateColumn("TextValue", "MaxSizeText", "{fdbf0bb2-4cd9-4b51-ad32-dd739f15c436}"));
			Columns.Add(CreateColumn("IntegerValue", "Integer", "{9e0b4888-9c68-487f-9881-b8ef9dee365d}"));
			Columns.Add(CreateColumn("FloatValue", "Float", "{25c40a57-e71e-4e9c-a688-447437fa725b}"));
			Columns.Add(CreateColumn("BooleanValue", "Boolean", "{c6094c06-6bf2-4513-bbed-44d7bc780391}"));
			Columns.Add(CreateColumn("DateTimeValue", "DateTime", "{938a278f-8a3b-4be6-b3b5-ffcb63925bf8}"));
			Columns.Add(CreateColumn("GuidValue", "Guid", "{5ca85864-cd3d-4f8a-b762-94923f7a2d28}"));
			Columns.Add(CreateColumn("BinaryValue", "Binary", "{f915a880-41b7-4c15-b1b9-2fa27ccd3e21}"));
		}

		/// <summary>
		/// Takes the schema's UId as it is at the time of the call for both CreatedInSchemaUId and
		/// ModifiedInSchemaUId.
		/// </summary>
		protected virtual EntitySchemaColumn CreateColumn(string name, string dataValueTypeName, string uid) {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName(dataValueTypeName)) {
				UId = new Guid(uid),
				Name = name,
				CreatedInSchemaUId = UId,
				ModifiedInSchemaUId = UId,
				CreatedInPackageId = Constants.BasePackageId
			};
		}

		/// <summary>
		/// A lookup column is a "Lookup" column plus its referenced schema uid. It is resolved
		/// through the system entity schema manager and indexed, because FetchOrCreate filters on
		/// SysSettings and SysAdminUnit.
		/// </summary>
		protected virtual EntitySchemaColumn CreateLookupColumn(string name, string referenceSchemaUId, string uid) {
			EntitySchemaColumn column = CreateColumn(name, "Lookup", uid);
			column.ReferenceSchemaUId = new Guid(referenceSchemaUId);
			column.EntitySchemaManagerName = "SystemEntitySchemaManager";
			column.IsIndexed = true;
			return column;
		}

		#endregion

		#region Methods: Public

		public override Entity CreateEntity(UserConnection userConnection) {
			return new SysSettingsValue(userConnection);
		}

		public override object Clone() {
			return new SysSettingsValueSchema(this);
		}

		#endregion

	}

	#endregion

	#region Class: SysSettingsValue

	/// <summary>
	/// Value of a system setting for an admin unit; the row flagged IsDef holds the default value. The
	/// value is kept in the column of the setting's base data type (TextValue, IntegerValue, ...).
	/// </summary>
	public class SysSettingsValue : SysBaseEntity
	{

		#region Constructors: Public

		public SysSettingsValue(UserConnection userConnection)
			: base(userConnection) {
			SchemaName = "SysSettingsValue";
		}

		public SysSettingsValue(SysSettingsValue source)
			: base(source) {
		}

		#endregion

		#region Properties: Public

		public Guid SysSettingsId {
			get {
				return GetTypedColumnValue<Guid>("SysSettingsId");
			}
			set {
				SetColumnValue("SysSettingsId", value);
			}
		}

		public Guid SysAdminUnitId {
			get {
				return GetTypedColumnValue<Guid>("SysAdminUnitId");
			}
			set {
				SetColumnValue("SysAdminUnitId", value);
			}
		}

		public bool IsDef {
			get {
				return GetTypedColumnValue<bool>("IsDef");
			}
			set {
				SetColumnValue("IsDef", value);
			}
		}

		public int Position {
			get {
				return GetTypedColumnValue<int>("Position");
			}
			set {
				SetColumnValue("Position", value);
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Writes the value into the value column of the setting's type: a stream into BinaryValue, a
		/// secure text in its stored form.
		/// </summary>
		private void SetSettingsValue(SysSettings settings, object value) {
			string valueFieldName = settings.ValueFieldName;
			// The compare is ordinal and case-sensitive. A Binary setting takes the stream path
			// only when the value is a Stream. Any other value, such as a byte array, falls
			// through to the plain SetColumnValue below.
			if (string.CompareOrdinal(settings.ValueTypeName, "Binary") == 0 && value is Stream) {
				SetStreamValue(valueFieldName, (Stream)value);
			} else if (string.CompareOrdinal(settings.ValueTypeName, "SecureText") == 0) {
				// SecureText is not stored as given. The setting's DB data value type turns the
				// value into its stored form first.
				SetColumnValue(valueFieldName, settings.DBDataValueType.GetValueForSave(UserConnection, value));
			} else {
				SetColumnValue(valueFieldName, value);
			}
		}

		/// <summary>
		/// Loads the value row of the conditions, or prepares a new one.
		/// </summary>
		private static SysSettingsValue FetchOrCreate(UserConnection userConnection, SysSettings settings,
				Dictionary<string, object> conditions) {
			var settingsValue = new SysSettingsValue(userConnection);
			// If no row matches the conditions, the entity stays new with default column values
			// and only its setting set. Callers tell the two cases apart by StoringState and fill
			// in the rest of the key.
			if (!settingsValue.FetchFromDB(conditions, false)) {
				settingsValue.SetDefColumnValues();
				settingsValue.SysSettingsId = settings.Id;
			}
			return settingsValue;
		}

		/// <summary>
		/// Drops the cached values of the setting, so that the next read takes the stored ones.
		/// </summary>
		private static void ResetCachedValues(UserConnection userConnection, string code) {
			Dictionary<string, Dictionary<Guid, object>> cachedValues = userConnection.CurrentAllCacheableSysSettingsValues;
			// Does nothing when the cache or the code is null, or when the code has no cached
			// entry. The dictionary is assigned back to the property only when an entry was
			// actually removed.
			if (cachedValues != null && code != null && cachedValues.Remove(code)) {
				userConnection.CurrentAllCacheableSysSettingsValues = cachedValues;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Stores the value of the setting for the admin unit.
		/// </summary>
		public static void SetValue(UserConnection userConnection, Guid adminUnitId, SysSettings settings,
				object value) {
			// IsDef false is part of the search. Because of this, a call for the root admin unit
			// never finds or overwrites the default row; it gets its own non-default row.
			SysSettingsValue settingsValue = FetchOrCreate(userConnection, settings, new Dictionary<string, object> {
				{ "SysSettings", settings.Id },
				{ "SysAdminUnit", adminUnitId },
				{ "IsDef", false }
			});
			if (settingsValue.StoringState == StoringObjectState.New) {
				settingsValue.SysAdminUnitId = adminUnitId;
				settingsValue.IsDef = false;
				// A per-unit row starts at position 0, ahead of the default row, which is created
				// at int.MaxValue.
				settingsValue.Position = 0;
			}
			settingsValue.SetSettingsValue(settings, value);
			// The cache is reset only after Save returns. If Save throws, the cached values are
			// left as they were.
			settingsValue.Save();
			ResetCachedValues(userConnection, settings.Code);
		}

		/// <summary>
		/// Stores the default value of the setting: the IsDef row of the root admin unit group, with
		/// the lowest priority position.
		/// </summary>
		public static void SetDefValue(UserConnection userConnection, SysSettings settings, object value) {
			// The search ignores SysAdminUnit, so an existing default row is updated whatever
			// admin unit it carries. Only a newly created default row is given the root admin unit
			// group.
			SysSettingsValue settingsValue = FetchOrCreate(userConnection, settings, new Dictionary<string, object> {
				{ "SysSettings", settings.Id },
				{ "IsDef", true }
			});
			if (settingsValue.StoringState == StoringObjectState.New) {
				settingsValue.SysAdminUnitId = userConnection.RootAdminUnitGroupId;
				settingsValue.IsDef = true;
				settingsValue.Position = int.MaxValue;
			}
			settingsValue.SetSettingsValue(settings, value);
			settingsValue.Save();
			ResetCachedValues(userConnection, settings.Code);
		}

		public override object Clone() {
			return new SysSettingsValue(this);
		}

		#endregion

	}

	#endregion

}
