/*
 * Describes the SysSettingsGrantor entity. It adds two lookup columns to the base schema's
 * columns, and CreateEntity builds SysSettingsGrantor objects from it. The base calls the
 * overridden initializers to fill in identity and columns, and both column factories are virtual
 * so a subclass can replace either column.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core.Entities;

	public class SysSettingsGrantorSchema : SysBaseEntitySchema
	{
		#region Constructors: Public

		public SysSettingsGrantorSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysSettingsGrantorSchema(SysSettingsGrantorSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			// The UId set here is the same value both columns give as CreatedInSchemaUId and
			// ModifiedInSchemaUId.
			UId = new Guid("A01A7B12-D451-4492-A655-82C13EBA6826");
			Name = "SysSettingsGrantor";
			ParentSchemaUId = new Guid("DD293514-679A-43a5-B682-34F087AF1178");
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			// Base columns come first, then the two lookups these entity properties read by name.
			Columns.Add(CreateSysSettingsColumn());
			Columns.Add(CreateSysAdminUnitColumn());
		}

		protected virtual EntitySchemaColumn CreateSysSettingsColumn() {
			// Both lookups are cascade, application-level required columns in
			// SystemEntitySchemaManager. Only this one is also indexed.
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Lookup")) {
				ReferenceSchemaUId = new Guid("27AEADD6-D508-4572-8061-5B55B667C902"),
				EntitySchemaManagerName = "SystemEntitySchemaManager",
				UId = new Guid("4CF46C48-7213-4B78-86B8-581FF0342F81"), Name = "SysSettings",
				RequirementType = EntitySchemaColumnRequirementType.ApplicationLevel,
				IsCascade = true, CreatedInSchemaUId = new Guid("A01A7B12-D451-4492-A655-82C13EBA6826"),
				ModifiedInSchemaUId = new Guid("A01A7B12-D451-4492-A655-82C13EBA6826"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6"),
				IsIndexed = true
			};
		}

		protected virtual EntitySchemaColumn CreateSysAdminUnitColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Lookup")) {
				ReferenceSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				EntitySchemaManagerName = "SystemEntitySchemaManager",
				UId = new Guid("4877CF90-2148-4E8E-953B-9EE92B2F6449"), Name = "SysAdminUnit",
				RequirementType = EntitySchemaColumnRequirementType.ApplicationLevel,
				IsCascade = true,
				CreatedInSchemaUId = new Guid("A01A7B12-D451-4492-A655-82C13EBA6826"),
				ModifiedInSchemaUId = new Guid("A01A7B12-D451-4492-A655-82C13EBA6826"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		#endregion

		#region Methods: Public

		public override Entity CreateEntity(UserConnection userConnection) {
			// Ties the schema to its entity class, so entities created from it are
			// SysSettingsGrantor instances with their typed properties.
			return new SysSettingsGrantor(userConnection);
		}

		public override object Clone() {
			return new SysSettingsGrantorSchema(this);
		}

		#endregion
	}
}
