/*
 * Defines a value list of three permission levels for entity schema record operations: Deny = 0,
 * Allow = 1 and AllowAndGrant = 2, with fixed English captions. The base constructor sets the list
 * up, and the two overrides supply its identity and its items. The list is not a flags set, and
 * each item carries its own explicit Value.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	public class EntitySchemaRecordOperationRightLevelSchema : ValueListSchema
	{
		public EntitySchemaRecordOperationRightLevelSchema(ValueListSchemaManager valueListSchemaManager) : base(valueListSchemaManager)
		{
		}

		public EntitySchemaRecordOperationRightLevelSchema(EntitySchemaRecordOperationRightLevelSchema source, bool isShallowClone) : base(source, isShallowClone)
		{
		}

		public EntitySchemaRecordOperationRightLevelSchema(EntitySchemaRecordOperationRightLevelSchema source) : base(source)
		{
		}

		protected override void InitializeProperties()
		{
			// The base runs first, so the assignments below override anything it sets.
			base.InitializeProperties();
			UId = new System.Guid("{D88DFEF0-0766-4B83-A23B-73597E0E3362}");
			Name = "EntitySchemaRecordOperationRightLevel";
			ParentSchemaUId = new System.Guid("ffd66d1f-f7a2-4812-88bf-7df6ddb90753");
			CreatedInPackageId = new System.Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6");
			Flags = false;
			AutoValues = false;
		}

		protected override void InitializeItems()
		{
			base.InitializeItems();
			// The items are added in ascending Value order, after any items the base adds.
			Items.Add(new ValueListSchemaItem(){Name = "Deny", Value = 0, Caption = "Deny"});
			Items.Add(new ValueListSchemaItem(){Name = "Allow", Value = 1, Caption = "Allow"});
			Items.Add(new ValueListSchemaItem(){Name = "AllowAndGrant", Value = 2, Caption = "Allow and Grant"});
		}
	}
}
