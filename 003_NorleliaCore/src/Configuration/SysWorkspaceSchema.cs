/*
 * Declares the entity schema that backs SysWorkspace. It adds four columns on top of its parent
 * lookup schema: Number, Version and RepositoryRevisionNumber as integers, and AssemblyData as
 * binary. Each column gets a fixed uid and is recorded as created and modified in this schema and
 * in a fixed package. CreateEntity returns a SysWorkspace bound to this schema instance, and the
 * two Clone methods copy the schema in full or shallowly.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	#region Class: SysWorkspaceSchema

	/// <summary>
	/// Schema of the workspace: a named, numbered set of packages with the compiled assembly of its schemas.
	/// </summary>
	public class SysWorkspaceSchema : SysBaseLookupSchema
	{

		#region Constructors: Public

		public SysWorkspaceSchema(Norlelia.Core.Entities.EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysWorkspaceSchema(SysWorkspaceSchema source)
			: base(source) {
		}

		public SysWorkspaceSchema(SysWorkspaceSchema source, bool isShallowClone)
			: base(source, isShallowClone) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			// The CreatedInSchemaUId and ModifiedInSchemaUId literals in the column factories
			// below repeat this uid instead of reading UId, so the two must be kept equal.
			UId = new Guid("{7f9653ec-2e91-4aaa-a065-7b1d46edd292}");
			Name = "SysWorkspace";
			ParentSchemaUId = new Guid("{DD293514-679A-43a5-B682-34F087AF1178}");
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			// Columns are added in this order after the inherited lookup columns. Each factory is
			// virtual so that a derived schema can replace one column's definition without
			// rewriting the others.
			Columns.Add(CreateNumberColumn());
			Columns.Add(CreateVersionColumn());
			Columns.Add(CreateRepositoryRevisionNumberColumn());
			Columns.Add(CreateAssemblyDataColumn());
		}

		/// <summary>
		/// Number is an integer column; DBEngine's workspace-by-number query filters SysWorkspace
		/// on it through the WorkspaceNumber parameter.
		/// </summary>
		protected virtual EntitySchemaColumn CreateNumberColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Integer")) {
				UId = new Guid("{a99e458e-53af-544e-9362-5f5e238797e9}"),
				Name = "Number",
				CreatedInSchemaUId = new Guid("7f9653ec-2e91-4aaa-a065-7b1d46edd292"),
				ModifiedInSchemaUId = new Guid("7f9653ec-2e91-4aaa-a065-7b1d46edd292"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateVersionColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Integer")) {
				UId = new Guid("{cd510b38-9dbb-5b6c-a53b-996e4cd09331}"),
				Name = "Version",
				CreatedInSchemaUId = new Guid("7f9653ec-2e91-4aaa-a065-7b1d46edd292"),
				ModifiedInSchemaUId = new Guid("7f9653ec-2e91-4aaa-a065-7b1d46edd292"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateRepositoryRevisionNumberColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Integer")) {
				UId = new Guid("{0599efce-66aa-587c-9ca9-ad332a11e578}"),
				Name = "RepositoryRevisionNumber",
				CreatedInSchemaUId = new Guid("7f9653ec-2e91-4aaa-a065-7b1d46edd292"),
				ModifiedInSchemaUId = new Guid("7f9653ec-2e91-4aaa-a065-7b1d46edd292"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateAssemblyDataColumn() {
			// AssemblyData uses the Binary type, which the engine maps to BYTEA. SysWorkspace
			// reads and writes it as a byte array through GetBytesValue and SetBytesValue.
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Binary")) {
				UId = new Guid("{f3cff743-8752-5e89-9e4c-df28dc07c1c8}"),
				Name = "AssemblyData",
				CreatedInSchemaUId = new Guid("7f9653ec-2e91-4aaa-a065-7b1d46edd292"),
				ModifiedInSchemaUId = new Guid("7f9653ec-2e91-4aaa-a065-7b1d46edd292"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		#endregion

		#region Methods: Public

		public override Norlelia.Core.Entities.Entity CreateEntity(UserConnection userConnection) {
			return new SysWorkspace(userConnection) { Schema = this };
		}

		public override object Clone() {
			return new SysWorkspaceSchema(this);
		}

		public override Norlelia.Core.Entities.EntitySchema CloneShallow() {
			// Passes true to the (source, isShallowClone) constructor; Clone uses the
			// single-argument copy constructor instead.
			return new SysWorkspaceSchema(this, true);
		}

		#endregion

	}

	#endregion

}
