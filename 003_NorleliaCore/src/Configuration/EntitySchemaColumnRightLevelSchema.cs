/*
 * Defines the EntitySchemaColumnRightLevel value list as a ValueListSchema. InitializeProperties
 * sets its identifiers, its name and the Flags and AutoValues switches. InitializeItems then adds
 * three access levels after calling the base. Each constructor only passes the manager or a source
 * instance on to the base.
 */
namespace Norlelia.Core.Configuration
{
    using System;
    using Norlelia.Common;
    using Norlelia.Core.Process.Configuration;

	#region Class: EntitySchemaColumnRightLevelSchema

	/// <summary>
	/// IDE ValueListModel class EntitySchemaColumnRightLevelSchema.
	/// </summary>
	public class EntitySchemaColumnRightLevelSchema : ValueListSchema
	{
		#region Constructors: Public

		public EntitySchemaColumnRightLevelSchema(ValueListSchemaManager valueListSchemaManager) : base(valueListSchemaManager) {
		}

		public EntitySchemaColumnRightLevelSchema(EntitySchemaColumnRightLevelSchema source, bool isShallowClone) : base(source, isShallowClone) {
		}

		public EntitySchemaColumnRightLevelSchema(EntitySchemaColumnRightLevelSchema source) : base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new Guid("0bc13ff7-aec7-40c2-b2d4-8e07ddd03cf2");
			Name = "EntitySchemaColumnRightLevel";
			ParentSchemaUId = new Guid("ffd66d1f-f7a2-4812-88bf-7df6ddb90753");
			CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6");
			Flags = false;
			AutoValues = false;
		}

		protected override void InitializeItems() {
			base.InitializeItems();
			// Values rise with access: Deny 0, CanRead 1, CanEdit 2. They are set explicitly
			// because AutoValues is false. Captions here are plain literals, not resource keys as
			// in EntitySchemaRecordRightLevelSchema.
			this.Items.Add(new ValueListSchemaItem{Name= "Deny",Value=0,Caption=@"Deny"});
			this.Items.Add(new ValueListSchemaItem{Name= "CanRead",Value=1,Caption=@"Can Read"});
			this.Items.Add(new ValueListSchemaItem{Name= "CanEdit",Value=2,Caption=@"Can Edit"});
		}
		#endregion

	}

	#endregion

}
