/*
 * Describes the stored state of a process element as an entity schema and the entity built from
 * it. The schema sets its identity in InitializeProperties and appends one lookup column,
 * SysProcess, in InitializeColumns. Both methods call the base first, so inherited properties and
 * columns are in place before this schema's own are added. CreateEntity pairs the schema with
 * SysProcessElementData, and both classes clone through their copy constructors.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: SysProcessElementDataSchema

	/// <exclude/>
	public class SysProcessElementDataSchema : SysBaseEntitySchema
	{

		#region Fields: Public

		/// <summary>
		/// InitializeProperties assigns this as the schema UId, and the SysProcess column records
		/// it as the schema it was created and modified in, so both name the same value.
		/// </summary>
		public static readonly Guid SysProcessElementDataSchemaUId = new Guid("{a195aa99-8c5b-47e0-a9a6-9bac0ddd5bd0}");

		#endregion

		#region Constructors: Public

		public SysProcessElementDataSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysProcessElementDataSchema(SysProcessElementDataSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = SysProcessElementDataSchemaUId;
			Name = "SysProcessElementData";
			ParentSchemaUId = Constants.SysBaseEntitySchemaUId;
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			// Lookup into the process data schema, flagged as a weak reference and resolved by the
			// system entity schema manager. Its own UId is a fixed literal rather than a generated
			// one.
			Columns.Add(new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Lookup")) {
				ReferenceSchemaUId = SysProcessDataSchema.SysProcessDataSchemaUId,
				EntitySchemaManagerName = "SystemEntitySchemaManager",
				IsWeakReference = true,
				UId = new Guid("{0f86106a-42f9-4762-8f68-a9ec0415157e}"),
				Name = "SysProcess",
				CreatedInSchemaUId = SysProcessElementDataSchemaUId,
				ModifiedInSchemaUId = SysProcessElementDataSchemaUId,
				CreatedInPackageId = Constants.BasePackageId
			});
		}

		#endregion

		#region Methods: Public

		public override Entity CreateEntity(UserConnection userConnection) {
			return new SysProcessElementData(userConnection);
		}

		public override object Clone() {
			return new SysProcessElementDataSchema(this);
		}

		#endregion

	}

	#endregion

	#region Class: SysProcessElementData

	/// <summary>
	/// Stored state of an element of a running process.
	/// </summary>
	public class SysProcessElementData : SysBaseEntity
	{

		#region Constructors: Public

		public SysProcessElementData(UserConnection userConnection)
			: base(userConnection) {
			// Kept equal to the Name given in SysProcessElementDataSchema.InitializeProperties.
			// The copy constructor below sets nothing itself and leaves the name to the base copy.
			SchemaName = "SysProcessElementData";
		}

		public SysProcessElementData(SysProcessElementData source)
			: base(source) {
		}

		#endregion

		#region Properties: Public

		public Guid SysProcessId {
			get {
				// Reads the id under SysProcessId as a Guid through the base entity's typed
				// accessor, and the setter writes it back unchanged.
				return GetTypedColumnValue<Guid>("SysProcessId");
			}
			set {
				SetColumnValue("SysProcessId", value);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysProcessElementData(this);
		}

		#endregion

	}

	#endregion

}
