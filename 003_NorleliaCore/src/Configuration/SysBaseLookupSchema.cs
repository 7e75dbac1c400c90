/*
 * Extends SysBaseEntitySchema with a Name column used as the primary display column and a
 * Description column, and serves as the parent schema of AccountSchema and ContactSchema. Like its
 * base, it builds columns in virtual Create* methods, stores Name in PrimaryDisplayColumn from its
 * hook, and appends both columns in InitializeColumns after the five inherited ones.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	#region Class: SysBaseLookupSchema

	/// <exclude/>
	[Norlelia.Core.Entities.IsVirtual]
	public class SysBaseLookupSchema : SysBaseEntitySchema
	{

		#region Constructors: Public

		public SysBaseLookupSchema(Norlelia.Core.Entities.EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysBaseLookupSchema(SysBaseLookupSchema source)
			: base(source) {
		}

		public SysBaseLookupSchema(SysBaseLookupSchema source, bool isShallowClone)
			: base(source, isShallowClone) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			// Overwrites the UId from SysBaseEntitySchema; AccountSchema and ContactSchema use
			// this value as their ParentSchemaUId.
			UId = new Guid("{DD293514-679A-43a5-B682-34F087AF1178}");
			Name = "SysBaseLookup";
		    ParentSchemaUId = new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}");
		}

		protected override void InitializePrimaryDisplayColumn() {
			base.InitializePrimaryDisplayColumn();
			PrimaryDisplayColumn = CreateNameColumn();
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			// Relies on InitializePrimaryDisplayColumn having set PrimaryDisplayColumn before this
			// hook runs; after base, these columns appear in the order Id, CreatedOn, CreatedBy,
			// ModifiedOn, ModifiedBy, Name, Description.
			Columns.Add(PrimaryDisplayColumn);
			Columns.Add(CreateDescriptionColumn());
		}

		protected virtual EntitySchemaColumn CreateNameColumn() {
			// Text column with an ApplicationLevel requirement; Description below sets no
			// requirement and uses MaxSizeText.
			EntitySchemaColumn entitySchemaColumn = new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Text")) {
				UId = new Guid("{CB3ED167-1496-4803-86F0-B257647133B4}"),
				Name = "Name",
				RequirementType = Norlelia.Core.Entities.EntitySchemaColumnRequirementType.ApplicationLevel,
				CreatedInSchemaUId = new Guid("DD293514-679A-43a5-B682-34F087AF1178"),
				ModifiedInSchemaUId = new Guid("DD293514-679A-43a5-B682-34F087AF1178"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
			return entitySchemaColumn;
		}

		protected virtual EntitySchemaColumn CreateDescriptionColumn() {
			EntitySchemaColumn entitySchemaColumn = new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("MaxSizeText")) {
				UId = new Guid("{3A555FB8-A1F8-4a73-8C06-BADA64713466}"),
				Name = "Description",
				CreatedInSchemaUId = new Guid("DD293514-679A-43a5-B682-34F087AF1178"),
				ModifiedInSchemaUId = new Guid("DD293514-679A-43a5-B682-34F087AF1178"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
			return entitySchemaColumn;
		}

		#endregion

		#region Methods: Public

		public override Norlelia.Core.Entities.Entity CreateEntity(UserConnection userConnection) {
			// Returns a SysBaseLookup, so entities built from this schema carry the Name and
			// Description accessors.
			return new SysBaseLookup(userConnection);
		}

		public override object Clone() {
			return new SysBaseLookupSchema(this);
		}

		public override Norlelia.Core.Entities.EntitySchema CloneShallow() {
			return new SysBaseLookupSchema(this, true);
		}

		#endregion

	}

	#endregion

}
