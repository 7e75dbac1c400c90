/*
 * Defines a value list of record operations: Read = 0, Edit = 1 and Delete = 2. It shares its
 * ParentSchemaUId and CreatedInPackageId with the permission-level list. Unlike that list, it sets
 * AutoValues to true, yet each item still gives its Value explicitly. Its captions are localized
 * resource strings rather than literals.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	public class EntitySchemaRecordRightOperationSchema : ValueListSchema
	{
		public EntitySchemaRecordRightOperationSchema(ValueListSchemaManager valueListSchemaManager) : base(valueListSchemaManager)
		{
		}

		public EntitySchemaRecordRightOperationSchema(EntitySchemaRecordRightOperationSchema source, bool isShallowClone) : base(source, isShallowClone)
		{
		}

		public EntitySchemaRecordRightOperationSchema(EntitySchemaRecordRightOperationSchema source) : base(source)
		{
		}

		protected override void InitializeProperties()
		{
			base.InitializeProperties();
			UId = new System.Guid("{E73BF101-8840-4D5A-BCC0-9C7A93C36DA5}");
			// The schema is registered as "RightType", not under the class name, so any lookup by
			// name must use "RightType".
			Name = "RightType";
			ParentSchemaUId = new System.Guid("ffd66d1f-f7a2-4812-88bf-7df6ddb90753");
			CreatedInPackageId = new System.Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6");
			Flags = false;
			AutoValues = true;
		}

		protected override void InitializeItems()
		{
			base.InitializeItems();
			// Captions are localized strings from the Norlelia.Core resources under these keys,
			// one key per operation.
			Items.Add(new ValueListSchemaItem(){Name = "Read", Value = 0, Caption = new LocalizableString("Norlelia.Core", "EntitySchemaRecordRightOperation.Read")});
			// Values 0, 1 and 2 follow the Read, Edit, Delete order, so reordering these lines
			// would not change them.
			Items.Add(new ValueListSchemaItem(){Name = "Edit", Value = 1, Caption = new LocalizableString("Norlelia.Core", "EntitySchemaRecordRightOperation.Edit")});
			Items.Add(new ValueListSchemaItem(){Name = "Delete", Value = 2, Caption = new LocalizableString("Norlelia.Core", "EntitySchemaRecordRightOperation.Delete")});
		}
	}
}
