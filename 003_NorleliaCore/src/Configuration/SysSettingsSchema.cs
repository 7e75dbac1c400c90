/*
 * Extends the code lookup schema into the settings schema by adding a value type name, a SysFolder
 * lookup to the settings folder schema, three Boolean flags and a ReferenceSchemaUId Guid. Every
 * column comes from CreateColumn, which stamps each one with the schema's UId as it stands when
 * the column is built.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: SysSettingsSchema

	/// <exclude/>
	public class SysSettingsSchema : SysCodeLookupSchema
	{

		#region Constructors: Public

		public SysSettingsSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysSettingsSchema(SysSettingsSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new Guid("{27AEADD6-D508-4572-8061-5B55B667C902}");
			Name = "SysSettings";
			ParentSchemaUId = new Guid("{55728900-40F3-4d1b-B2E9-BD4728B5FAB6}");
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			Columns.Add(CreateColumn("ValueTypeName", "Text", "{5bcb0320-e333-4a67-a00c-357bbdc637f9}"));
			// SysFolder is built as a plain Lookup column and then given its reference schema, the
			// UId of SysSettingsFolderSchema, and the system manager name before it is added.
			EntitySchemaColumn sysFolderColumn = CreateColumn("SysFolder", "Lookup", "{f1585cdd-21d4-4253-86fd-0d5d9ad5af0a}");
			sysFolderColumn.ReferenceSchemaUId = new Guid("{81996156-45E6-40DE-931E-6DDC6F75CD7E}");
			sysFolderColumn.EntitySchemaManagerName = "SystemEntitySchemaManager";
			Columns.Add(sysFolderColumn);
			Columns.Add(CreateColumn("IsPersonal", "Boolean", "{0c3f3c7e-8f0a-4c55-9d7e-1b0f5a2b6c11}"));
			Columns.Add(CreateColumn("IsCacheable", "Boolean", "{1d4e4d8f-9a1b-4d66-8e8f-2c1a6b3c7d22}"));
			Columns.Add(CreateColumn("ReferenceSchemaUId", "Guid", "{2e5f5e90-ab2c-4e77-9f90-3d2b7c4d8e33}"));
			Columns.Add(CreateColumn("IsSSPAvailable", "Boolean", "{3f606fa1-bc3d-4f88-a0a1-4e3c8d5e9f44}"));
		}

		/// <summary>
		/// Reads UId when called, so InitializeProperties must already have set it for the columns
		/// to record this schema as their creator.
		/// </summary>
		protected virtual EntitySchemaColumn CreateColumn(string name, string dataValueTypeName, string uid) {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName(dataValueTypeName)) {
				UId = new Guid(uid),
				Name = name,
				CreatedInSchemaUId = UId,
				ModifiedInSchemaUId = UId,
				CreatedInPackageId = Constants.BasePackageId
			};
		}

		#endregion

		#region Methods: Public

		public override Entity CreateEntity(UserConnection userConnection) {
			return new SysSettings(userConnection);
		}

		public override object Clone() {
			return new SysSettingsSchema(this);
		}

		#endregion

	}

	#endregion

}
