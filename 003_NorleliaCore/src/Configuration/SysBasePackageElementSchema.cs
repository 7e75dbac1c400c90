/*
 * Defines the schema of the SysBasePackageElement entity and the entity class that goes with it.
 * The schema extends SysBasePackageDescriptorSchema, first letting the base set up properties and
 * columns, then setting its own identity and appending two Boolean columns, IsLocked and
 * IsChanged, each with the constant default "False". CreateEntity connects the two classes by
 * building a SysBasePackageElement bound to this schema instance. The entity reads and writes
 * those columns by name, so the names in its properties must match the Name values given in the
 * column factory methods.
 */
namespace Norlelia.Core.Configuration {
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Factories;
	using Norlelia.Core.Process;
	using Norlelia.Core.Process.Configuration;

	#region Class: SysBasePackageElementSchema

	/// <exclude/>
	[IsVirtual]
	public class SysBasePackageElementSchema : SysBasePackageDescriptorSchema
	{
		#region Constructors: Public

		public SysBasePackageElementSchema(Norlelia.Core.Entities.EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysBasePackageElementSchema(SysBasePackageElementSchema source) : base(source) {
		}

		public SysBasePackageElementSchema(SysBasePackageElementSchema source, bool isShallowClone)
			: base(source, isShallowClone) {
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// The base runs first, so the identity values assigned after it replace any that the base
		/// set.
		/// </summary>
		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new System.Guid("BF346BE1-475D-4330-84FD-BEA156AC7783");
			Name = "SysBasePackageElement";
			ParentSchemaUId = new System.Guid("A44C4103-0BEE-438A-BFB4-04C1D7228E83");
			CreatedInPackageId = new System.Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6");
		}

		/// <summary>
		/// The two new columns are appended after every column the base schema already added.
		/// </summary>
		protected override void InitializeColumns() {
			base.InitializeColumns();
			Columns.Add(CreateIsLockedColumn());
			Columns.Add(CreateIsChangedColumn());
		}

		/// <summary>
		/// This is virtual, so a derived schema can supply a different IsLocked definition while
		/// InitializeColumns still adds whatever it returns.
		/// </summary>
		protected virtual Norlelia.Core.Entities.EntitySchemaColumn CreateIsLockedColumn() {
			// CreatedInSchemaUId and ModifiedInSchemaUId repeat the UId assigned in
			// InitializeProperties, so they must be kept in step with it. The default is the
			// constant string "False", not a bool.
			Norlelia.Core.Entities.EntitySchemaColumn entitySchemaColumn = new Norlelia.Core.Entities.EntitySchemaColumn(this,
				this.DataValueTypeManager.GetInstanceByName("Boolean")) {UId = new System.Guid("8acd1b9c-b41c-476a-9a09-b2ba6d6812af"),
				Name = "IsLocked", IsValueCloneable = false, CreatedInSchemaUId = new System.Guid("BF346BE1-475D-4330-84FD-BEA156AC7783"),
				ModifiedInSchemaUId = new System.Guid("BF346BE1-475D-4330-84FD-BEA156AC7783"),
				CreatedInPackageId = new System.Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6"), DefValue = new Norlelia.Core.Entities.EntitySchemaColumnDef {
					Source = Norlelia.Core.Entities.EntitySchemaColumnDefSource.Const, ValueSource = "False"}
			};
			return entitySchemaColumn;
		}

		/// <summary>
		/// This follows the same pattern as CreateIsLockedColumn, with its own column UId and the
		/// name IsChanged.
		/// </summary>
		protected virtual Norlelia.Core.Entities.EntitySchemaColumn CreateIsChangedColumn() {
			Norlelia.Core.Entities.EntitySchemaColumn entitySchemaColumn = new Norlelia.Core.Entities.EntitySchemaColumn(this,
				this.DataValueTypeManager.GetInstanceByName("Boolean")) {UId = new System.Guid("cbde3279-c50c-436b-8182-aec00f9bc8b7"),
				Name = "IsChanged", IsValueCloneable = false, CreatedInSchemaUId = new System.Guid("BF346BE1-475D-4330-84FD-BEA156AC7783"),
				ModifiedInSchemaUId = new System.Guid("BF346BE1-475D-4330-84FD-BEA156AC7783"),
				CreatedInPackageId = new System.Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6"), DefValue = new Norlelia.Core.Entities.EntitySchemaColumnDef {
					Source = Norlelia.Core.Entities.EntitySchemaColumnDefSource.Const, ValueSource = "False"}
			};
			return entitySchemaColumn;
		}
		#endregion

		#region Methods: Public

		/// <summary>
		/// The object initializer sets Schema after the constructor has run, so the entity is tied
		/// to this exact schema instance.
		/// </summary>
		public override Norlelia.Core.Entities.Entity CreateEntity(UserConnection userConnection) {
			return new SysBasePackageElement(userConnection) {Schema = this};
		}

		public override object Clone() {
			return new SysBasePackageElementSchema(this);
		}

		/// <summary>
		/// Passes true to select the shallow path of the copy constructor, while Clone takes the
		/// one-argument form.
		/// </summary>
		public override Norlelia.Core.Entities.EntitySchema CloneShallow() {
			return new SysBasePackageElementSchema(this, true);
		}

		#endregion

	}

	#endregion

	#region Class: SysBasePackageElement

	/// <exclude/>
	public class SysBasePackageElement : SysBasePackageDescriptor
	{

		#region Constructors: Public

		public SysBasePackageElement(UserConnection userConnection) : base(userConnection) {
			// This string matches the Name set in
			// SysBasePackageElementSchema.InitializeProperties.
			SchemaName = "SysBasePackageElement";
		}

		public SysBasePackageElement(SysBasePackageElement source) : base(source) {
		}
		#endregion

		#region Properties: Public

		/// <summary>
		/// The getter and setter use the column name "IsLocked", which must stay equal to the Name
		/// in CreateIsLockedColumn.
		/// </summary>
		public bool IsLocked {
			get {
				return this.GetTypedColumnValue<bool>("IsLocked");
			}
			set {
				SetColumnValue("IsLocked", value);
			}
		}

		/// <summary>
		/// The column name "IsChanged" must stay equal to the Name in CreateIsChangedColumn.
		/// </summary>
		public bool IsChanged {
			get {
				return this.GetTypedColumnValue<bool>("IsChanged");
			}
			set {
				SetColumnValue("IsChanged", value);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysBasePackageElement(this);
		}

		#endregion
	}

	#endregion

}
