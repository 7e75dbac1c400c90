/*
 * Describes the log of process elements as an entity schema and its entity class, built the same
 * way as the element data schema: identity first, then the base columns followed by one weak
 * lookup, SysProcess, into the process data schema. CreateEntity returns a SysProcessElementLog.
 * Clone on either class goes through the copy constructor, which sets no fields of its own.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: SysProcessElementLogSchema

	/// <exclude/>
	public class SysProcessElementLogSchema : SysBaseEntitySchema
	{

		#region Fields: Public

		/// <summary>
		/// Used both as the schema UId and as CreatedInSchemaUId and ModifiedInSchemaUId of the
		/// SysProcess column, so the column is stamped with this schema.
		/// </summary>
		public static readonly Guid SysProcessElementLogSchemaUId = new Guid("{ff6c1cb5-16bf-4f8c-adc8-64c0b7762151}");

		#endregion

		#region Constructors: Public

		public SysProcessElementLogSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysProcessElementLogSchema(SysProcessElementLogSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = SysProcessElementLogSchemaUId;
			Name = "SysProcessElementLog";
			ParentSchemaUId = Constants.SysBaseEntitySchemaUId;
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			// Same shape as the element data lookup, but it carries its own column UId, so the two
			// columns stay distinct even though both are named SysProcess.
			Columns.Add(new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Lookup")) {
				ReferenceSchemaUId = SysProcessDataSchema.SysProcessDataSchemaUId,
				EntitySchemaManagerName = "SystemEntitySchemaManager",
				IsWeakReference = true,
				UId = new Guid("{a2d55fe4-b927-447d-90b6-c895f73504c2}"),
				Name = "SysProcess",
				CreatedInSchemaUId = SysProcessElementLogSchemaUId,
				ModifiedInSchemaUId = SysProcessElementLogSchemaUId,
				CreatedInPackageId = Constants.BasePackageId
			});
		}

		#endregion

		#region Methods: Public

		public override Entity CreateEntity(UserConnection userConnection) {
			return new SysProcessElementLog(userConnection);
		}

		public override object Clone() {
			return new SysProcessElementLogSchema(this);
		}

		#endregion

	}

	#endregion

	#region Class: SysProcessElementLog

	/// <summary>
	/// Log record of an element of a process, kept after the element is done.
	/// </summary>
	public class SysProcessElementLog : SysBaseEntity
	{

		#region Constructors: Public

		public SysProcessElementLog(UserConnection userConnection)
			: base(userConnection) {
			// Must match the Name "SysProcessElementLog" set in InitializeProperties above.
			SchemaName = "SysProcessElementLog";
		}

		public SysProcessElementLog(SysProcessElementLog source)
			: base(source) {
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Id held under SysProcessId, read as a Guid and written back unchanged through the base
		/// entity's column accessors.
		/// </summary>
		public Guid SysProcessId {
			get {
				return GetTypedColumnValue<Guid>("SysProcessId");
			}
			set {
				SetColumnValue("SysProcessId", value);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysProcessElementLog(this);
		}

		#endregion

	}

	#endregion

}
