/*
 * Builds the schema that backs SysBasePackageDescriptor entities. InitializeProperties sets the
 * schema's identity, name and parent. InitializePrimaryDisplayColumn creates the Name column and
 * stores it as PrimaryDisplayColumn. InitializeColumns then adds UId, that same Name object and
 * the SysPackage lookup. CreateEntity returns entities bound to this schema instance. Clone and
 * CloneShallow copy the schema through the two copy constructors.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.DB;
	using Newtonsoft.Json;

	/// <exclude/>
	[IsVirtual]
	public class SysBasePackageDescriptorSchema : SysBaseEntitySchema
	{
		
		/// <exclude/>
		public SysBasePackageDescriptorSchema(EntitySchemaManager entitySchemaManager) : base(entitySchemaManager) {
		}
		

		/// <exclude/>
		public SysBasePackageDescriptorSchema(SysBasePackageDescriptorSchema source, bool isShallowClone) : base(source, isShallowClone) {
		}

		/// <exclude/>
		public SysBasePackageDescriptorSchema(SysBasePackageDescriptorSchema source) : base(source) {
		}
		
		/// <exclude/>
		protected override void InitializeProperties() { 
			base.InitializeProperties();
			UId = new Guid("{A44C4103-0BEE-438A-BFB4-04C1D7228E83}");
			Name = @"SysBasePackageDescriptor";
			ParentSchemaUId = new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}"); 
			CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6"); 
        }

		/// <exclude/>
		protected override void InitializePrimaryDisplayColumn() {
			base.InitializePrimaryDisplayColumn();
			// InitializeColumns adds this very object rather than calling CreateNameColumn again,
			// so it depends on this method having run first.
			PrimaryDisplayColumn = CreateNameColumn();
		}

		/// <exclude/>
		protected override void InitializeColumns() { 
			base.InitializeColumns();
			Columns.Add(CreateUIdColumn());
			// This is the same instance as PrimaryDisplayColumn, so the display column and the
			// Name column are one column.
			Columns.Add(PrimaryDisplayColumn);
			Columns.Add(CreateSysPackageColumn());
        }

		/// <exclude/>
		protected virtual EntitySchemaColumn CreateUIdColumn() {
			// New rows get their UId default from the SequentialGuid system value when none is
			// set.
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Guid")) {
					UId = new Guid("157ecbc3-e80a-4d2e-b6bb-a0ff0fd5724f"),
					Name = @"UId",
					IsIndexed = true,
					CreatedInSchemaUId = new Guid("{A44C4103-0BEE-438A-BFB4-04C1D7228E83}"),
					ModifiedInSchemaUId = new Guid("{A44C4103-0BEE-438A-BFB4-04C1D7228E83}"),
					CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6"),
					DefValue = new EntitySchemaColumnDef(){Source = EntitySchemaColumnDefSource.SystemValue, ValueSource = SystemValueManager.GetInstanceByName("SequentialGuid") }
			};
		}

		/// <exclude/>
		protected virtual EntitySchemaColumn CreateNameColumn() {
			// Both value names are "Name", which matches the column the entity's Name property
			// reads and writes.
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Text")) {
					UId = new Guid("2360bf98-dcab-41e1-95ac-714a1d623b1a"),
					Name = @"Name",
					IsIndexed = true,
					CreatedInSchemaUId = new Guid("{A44C4103-0BEE-438A-BFB4-04C1D7228E83}"),
					ModifiedInSchemaUId = new Guid("{A44C4103-0BEE-438A-BFB4-04C1D7228E83}"),
					CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6"),
					ColumnValueName = @"Name",
					DisplayColumnValueName = @"Name",
			};
		}

		/// <exclude/>
		protected virtual EntitySchemaColumn CreateSysPackageColumn() {
			// The value is stored under SysPackageId and shown as SysPackageName. These are the
			// column names used by the entity's SysPackageId and SysPackageName properties and by
			// its lookup cache.
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Lookup")) {
					EntitySchemaManagerName = "SystemEntitySchemaManager",
					UId = new Guid("a69a40f5-dc79-400f-ae6b-7b6afded773a"),
					Name = @"SysPackage",
					ReferenceSchemaUId = new Guid("ca400a85-ec48-4b42-8e50-271929d27871"),
					IsIndexed = true,
					IsCascade = true,
					CreatedInSchemaUId = new Guid("{A44C4103-0BEE-438A-BFB4-04C1D7228E83}"),
					ModifiedInSchemaUId = new Guid("{A44C4103-0BEE-438A-BFB4-04C1D7228E83}"),
					CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6"),
					ColumnValueName = @"SysPackageId",
					DisplayColumnValueName = @"SysPackageName",
			};
		}

		///<exclude/>
		public override Entity CreateEntity(UserConnection userConnection) {
			// Setting Schema binds the new entity to this schema instance.
			return new SysBasePackageDescriptor(userConnection) { Schema = this };
		}
		
		/// <exclude/>
		public override object Clone() {
			return new SysBasePackageDescriptorSchema(this);
		}
		
		/// <exclude/>
		public override EntitySchema CloneShallow() {
			// Passes true as isShallowClone; Clone uses the one-argument copy constructor instead.
			return new SysBasePackageDescriptorSchema(this, true);
		}
		
	}

}
