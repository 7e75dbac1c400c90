/*
 * Defines a schema with a single Guid Id column as its primary column. It is built directly on
 * EntitySchema rather than SysBaseEntitySchema, so none of the audit columns are inherited. It
 * follows the same hook pattern: InitializePrimaryColumn stores the column from CreateIdColumn,
 * and InitializeColumns adds that property to Columns. Unlike the two base schemas it carries no
 * IsVirtual attribute, and CreateEntity pairs it with SysEmpty.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	#region Class: SysEmptySchema

	/// <exclude/>
	public class SysEmptySchema : Norlelia.Core.Entities.EntitySchema
	{

		#region Constructors: Public

		public SysEmptySchema(Norlelia.Core.Entities.EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysEmptySchema(Norlelia.Core.Entities.EntitySchema source, bool isShallowClone)
			: base(source, isShallowClone) {
		}

		public SysEmptySchema(SysEmptySchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new Guid("{22703FC3-94E5-4BEA-A7E2-6EFAA337FEBD}");
			Name = "SysEmpty";
			ParentSchemaUId = Norlelia.Core.Entities.EntitySchema.BaseSchemaUId;
			CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6");
		}

		protected override void InitializePrimaryColumn() {
			base.InitializePrimaryColumn();
			PrimaryColumn = CreateIdColumn();
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			// Depends on InitializePrimaryColumn having set PrimaryColumn before this hook runs.
			Columns.Add(PrimaryColumn);
		}

		protected virtual EntitySchemaColumn CreateIdColumn() {
			// Differs from SysBaseEntitySchema's Id column in three ways: the default comes from
			// the SequentialGuid system value instead of AutoGuid, RequirementType is set
			// explicitly to None, and the schema UIds use mixed-case hex, which Guid parsing
			// treats as the same value.
			EntitySchemaColumn entitySchemaColumn = new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Guid")) {
				UId = new Guid("{8B9916B0-8E2F-4241-9E91-E174219DC5C8}"),
				Name = "Id",
				RequirementType = Norlelia.Core.Entities.EntitySchemaColumnRequirementType.None,
				CreatedInSchemaUId = new Guid("{22703FC3-94E5-4bea-A7E2-6EFAA337FEBD}"),
				ModifiedInSchemaUId = new Guid("{22703FC3-94E5-4bea-A7E2-6EFAA337FEBD}"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6"),
				DefValue = new Norlelia.Core.Entities.EntitySchemaColumnDef {
					Source = Norlelia.Core.Entities.EntitySchemaColumnDefSource.SystemValue,
					ValueSource = SystemValueManager.GetInstanceByName("SequentialGuid"),
				},
			};
			return entitySchemaColumn;
		}

		#endregion

		#region Methods: Public

		public override Norlelia.Core.Entities.Entity CreateEntity(UserConnection userConnection) {
			return new SysEmpty(userConnection);
		}

		public override object Clone() {
			return new SysEmptySchema(this);
		}

		public override Norlelia.Core.Entities.EntitySchema CloneShallow() {
			return new SysEmptySchema(this, true);
		}

		#endregion

	}

	#endregion

}
