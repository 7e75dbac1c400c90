namespace Norlelia.Core.Configuration
{
    using System;
    using Norlelia.Common;
    using Norlelia.Core.Process.Configuration;

	#region Class: EntitySchemaRecordRightLevelSchema

	/// <summary>
	/// IDE ValueListModel class EntitySchemaRecordRightLevelSchema.
	/// </summary>
	public class EntitySchemaRecordRightLevelSchema : ValueListSchema
	{
		#region Constructors: Public

		public EntitySchemaRecordRightLevelSchema(ValueListSchemaManager valueListSchemaManager) : base(valueListSchemaManager) {
		}

		public EntitySchemaRecordRightLevelSchema(EntitySchemaRecordRightLevelSchema source, bool isShallowClone) : base(source, isShallowClone) {
		}

		public EntitySchemaRecordRightLevelSchema(EntitySchemaRecordRightLevelSchema source) : base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			// The braced uppercase form parses to the same Guid as the plain lowercase form used
			// in the other lists.
			UId = new Guid("{CBBD239E-452B-430C-957C-B07C7AD73BD0}");
			Name = "EntitySchemaRecordRightLevel";
			// The parent and package ids are the same as in the other value lists here.
			ParentSchemaUId = new Guid("ffd66d1f-f7a2-4812-88bf-7df6ddb90753");
			CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6");
			Flags = false;
			AutoValues = false;
		}

		protected override void InitializeItems() {
			base.InitializeItems();
			// Values rise with access: Deny 0, Allow 1, AllowAndGrant 2. Each caption key in the
			// Norlelia.Core resources is "EntitySchemaRecordRightLevel." plus the item Name. Keep
			// the key in step with the Name when renaming.
			this.Items.Add(new ValueListSchemaItem{Name= "Deny",Value=0,Caption=new LocalizableString("Norlelia.Core", "EntitySchemaRecordRightLevel.Deny")});
			this.Items.Add(new ValueListSchemaItem{Name= "Allow",Value=1,Caption=new LocalizableString("Norlelia.Core", "EntitySchemaRecordRightLevel.Allow")});
			this.Items.Add(new ValueListSchemaItem{Name= "AllowAndGrant",Value=2,Caption=new LocalizableString("Norlelia.Core", "EntitySchemaRecordRightLevel.AllowAndGrant")});
		}
		#endregion

	}

	#endregion

}
