/*
 * Defines the "SysPrcPersistentStore" schema and entity as subclasses of the persistent store
 * pair. They add no columns, so Key, GroupKey and Value all come from the base schema's
 * InitializeColumns. Only the identity changes: a new UId and Name, with the base store schema as
 * parent.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: SysPrcPersistentStoreSchema

	/// <exclude/>
	public class SysPrcPersistentStoreSchema : SysPersistentStoreSchema
	{

		#region Fields: Public

		public static readonly Guid SysPrcPersistentStoreSchemaUId = new Guid("{121db1a6-9210-45dd-97c2-477239717fe9}");

		#endregion

		#region Constructors: Public

		public SysPrcPersistentStoreSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysPrcPersistentStoreSchema(SysPrcPersistentStoreSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			// The base call sets the SysPersistentStore UId and Name first. The next two lines
			// overwrite them, so this order must stay.
			base.InitializeProperties();
			UId = SysPrcPersistentStoreSchemaUId;
			Name = "SysPrcPersistentStore";
			ParentSchemaUId = SysPersistentStoreSchemaUId;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Overrides the base so that this schema yields SysPrcPersistentStore entities instead of
		/// SysPersistentStore ones.
		/// </summary>
		public override Entity CreateEntity(UserConnection userConnection) {
			return new SysPrcPersistentStore(userConnection);
		}

		public override object Clone() {
			return new SysPrcPersistentStoreSchema(this);
		}

		#endregion

	}

	#endregion

	#region Class: SysPrcPersistentStore

	/// <summary>
	/// Persistent store of the process engine.
	/// </summary>
	public class SysPrcPersistentStore : SysPersistentStore
	{

		#region Constructors: Public

		public SysPrcPersistentStore(UserConnection userConnection)
			: base(userConnection) {
			// The base constructor has just set SchemaName to "SysPersistentStore". This
			// reassignment points the entity at the derived schema instead.
			SchemaName = "SysPrcPersistentStore";
		}

		public SysPrcPersistentStore(SysPrcPersistentStore source)
			: base(source) {
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysPrcPersistentStore(this);
		}

		#endregion

	}

	#endregion

}
