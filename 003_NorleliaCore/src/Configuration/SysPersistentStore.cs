/*
 * Defines the "SysPersistentStore" schema and entity, which store a binary Value under a text Key
 * and GroupKey. The schema's UId is a public static field, so derived schemas such as
 * SysPrcPersistentStoreSchema can name it as their parent. CreateColumn stamps every column with
 * that fixed UId rather than the instance's UId. The entity exposes Key and GroupKey as typed
 * properties, while Value is reached only by column name.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: SysPersistentStoreSchema

	/// <exclude/>
	public class SysPersistentStoreSchema : SysBaseEntitySchema
	{

		#region Fields: Public

		/// <summary>
		/// Serves as this schema's UId, as the created-in stamp of its columns, and as the
		/// ParentSchemaUId of SysPrcPersistentStoreSchema.
		/// </summary>
		public static readonly Guid SysPersistentStoreSchemaUId = new Guid("{b3059f7c-47c4-4d93-a9c6-c780f4e5c832}");

		#endregion

		#region Constructors: Public

		public SysPersistentStoreSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysPersistentStoreSchema(SysPersistentStoreSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = SysPersistentStoreSchemaUId;
			Name = "SysPersistentStore";
			ParentSchemaUId = Constants.SysBaseEntitySchemaUId;
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			Columns.Add(CreateColumn("Key", "Text", "{a0775597-a7d8-4329-b738-f3f68f16447e}"));
			Columns.Add(CreateColumn("GroupKey", "Text", "{2303684e-ba14-4a90-a08a-347ec715f3fa}"));
			Columns.Add(CreateColumn("Value", "Binary", "{8b6e60e7-efcb-4ebd-a749-fe058863d4be}"));
		}

		/// <summary>
		/// Uses the static UId, so in a derived schema the inherited columns still name this schema
		/// as their creator. For example, SysPrcPersistentStoreSchema gets Key stamped with
		/// b3059f7c-…, not with its own 121db1a6-….
		/// </summary>
		protected virtual EntitySchemaColumn CreateColumn(string name, string dataValueTypeName, string uid) {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName(dataValueTypeName)) {
				UId = new Guid(uid),
				Name = name,
				CreatedInSchemaUId = SysPersistentStoreSchemaUId,
				ModifiedInSchemaUId = SysPersistentStoreSchemaUId,
				CreatedInPackageId = Constants.BasePackageId
			};
		}

		#endregion

		#region Methods: Public

		public override Entity CreateEntity(UserConnection userConnection) {
			return new SysPersistentStore(userConnection);
		}

		public override object Clone() {
			return new SysPersistentStoreSchema(this);
		}

		#endregion

	}

	#endregion

	#region Class: SysPersistentStore

	/// <summary>
	/// Value kept by key (and group key) in the persistent store table.
	/// </summary>
	public class SysPersistentStore : SysBaseEntity
	{

		#region Constructors: Public

		public SysPersistentStore(UserConnection userConnection)
			: base(userConnection) {
			// A derived entity's constructor runs after this one and may overwrite SchemaName, as
			// SysPrcPersistentStore does.
			SchemaName = "SysPersistentStore";
		}

		public SysPersistentStore(SysPersistentStore source)
			: base(source) {
		}

		#endregion

		#region Properties: Public

		public string Key {
			get {
				return GetTypedColumnValue<string>("Key");
			}
			set {
				SetColumnValue("Key", value);
			}
		}

		public string GroupKey {
			get {
				return GetTypedColumnValue<string>("GroupKey");
			}
			set {
				SetColumnValue("GroupKey", value);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysPersistentStore(this);
		}

		#endregion

	}

	#endregion

}
