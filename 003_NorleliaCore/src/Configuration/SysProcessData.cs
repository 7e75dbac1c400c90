/*
 * Defines the "SysProcessData" schema and entity, which store a process's state. The row holds
 * three Guid ids (SysSchemaId, ParentId and OwnerId), a binary PropertiesData and an integer
 * ProcessListeners. InitializeColumns builds all five columns inline, each stamped with the static
 * SysProcessDataSchemaUId and the base package. The entity exposes the three ids as typed
 * properties. PropertiesData and ProcessListeners have no property and are read or written by
 * column name through the base class.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: SysProcessDataSchema

	/// <exclude/>
	public class SysProcessDataSchema : SysBaseEntitySchema
	{

		#region Fields: Public

		/// <summary>
		/// Public and static, so the column stamps below and any other code can use the schema's id
		/// without building the schema.
		/// </summary>
		public static readonly Guid SysProcessDataSchemaUId = new Guid("{35db7a28-0df7-4ec9-9019-02ab1b2d9954}");

		#endregion

		#region Constructors: Public

		public SysProcessDataSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysProcessDataSchema(SysProcessDataSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = SysProcessDataSchemaUId;
			Name = "SysProcessData";
			ParentSchemaUId = Constants.SysBaseEntitySchemaUId;
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			// SysSchemaId is a plain Guid here, not a lookup as in SysPackageSchemaDataSchema. No
			// referenced schema or display value is attached to it.
			Columns.Add(new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Guid")) {
				UId = new Guid("{72d39b7d-06e3-4ae9-8c21-5bb9ed59dabe}"),
				Name = "SysSchemaId",
				CreatedInSchemaUId = SysProcessDataSchemaUId,
				ModifiedInSchemaUId = SysProcessDataSchemaUId,
				CreatedInPackageId = Constants.BasePackageId
			});
			Columns.Add(new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Guid")) {
				UId = new Guid("{b285ae5b-4e98-4ca5-92d2-27b2b3a1a1d6}"),
				Name = "ParentId",
				CreatedInSchemaUId = SysProcessDataSchemaUId,
				ModifiedInSchemaUId = SysProcessDataSchemaUId,
				CreatedInPackageId = Constants.BasePackageId
			});
			Columns.Add(new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Guid")) {
				UId = new Guid("{72584bfc-95fc-4c49-9e92-cb79821af382}"),
				Name = "OwnerId",
				CreatedInSchemaUId = SysProcessDataSchemaUId,
				ModifiedInSchemaUId = SysProcessDataSchemaUId,
				CreatedInPackageId = Constants.BasePackageId
			});
			// The entity class below has no typed property for this column or for
			// ProcessListeners.
			Columns.Add(new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Binary")) {
				UId = new Guid("{718c006b-c01a-47c2-937f-4f99b5954022}"),
				Name = "PropertiesData",
				CreatedInSchemaUId = SysProcessDataSchemaUId,
				ModifiedInSchemaUId = SysProcessDataSchemaUId,
				CreatedInPackageId = Constants.BasePackageId
			});
			// ProcessListeners is stored as an integer. Its meaning is not defined in this schema.
			Columns.Add(new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Integer")) {
				UId = new Guid("{80dfd3c1-f938-4450-9c2f-168d1c36bc16}"),
				Name = "ProcessListeners",
				CreatedInSchemaUId = SysProcessDataSchemaUId,
				ModifiedInSchemaUId = SysProcessDataSchemaUId,
				CreatedInPackageId = Constants.BasePackageId
			});
		}

		#endregion

		#region Methods: Public

		public override Entity CreateEntity(UserConnection userConnection) {
			return new SysProcessData(userConnection);
		}

		public override object Clone() {
			return new SysProcessDataSchema(this);
		}

		#endregion

	}

	#endregion

	#region Class: SysProcessData

	/// <summary>
	/// Stored state of a running process: its schema, owner element and the data of its properties.
	/// </summary>
	public class SysProcessData : SysBaseEntity
	{

		#region Constructors: Public

		public SysProcessData(UserConnection userConnection)
			: base(userConnection) {
			// Must equal the schema's Name "SysProcessData".
			SchemaName = "SysProcessData";
		}

		public SysProcessData(SysProcessData source)
			: base(source) {
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Returns whatever Guid is stored in the column. Nothing here checks that it names an
		/// existing schema.
		/// </summary>
		public Guid SysSchemaId {
			get {
				return GetTypedColumnValue<Guid>("SysSchemaId");
			}
			set {
				SetColumnValue("SysSchemaId", value);
			}
		}

		public Guid ParentId {
			get {
				return GetTypedColumnValue<Guid>("ParentId");
			}
			set {
				SetColumnValue("ParentId", value);
			}
		}

		public Guid OwnerId {
			get {
				return GetTypedColumnValue<Guid>("OwnerId");
			}
			set {
				SetColumnValue("OwnerId", value);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			// Copies through the copy constructor, which adds nothing beyond what the base copy
			// constructor does.
			return new SysProcessData(this);
		}

		#endregion

	}

	#endregion

}
