/*
 * Defines the folder schema for settings, inheriting every column from SysBaseFolderSchema and
 * adding none. Only its identity, parent, entity creation and cloning are set here.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: SysSettingsFolderSchema

	/// <exclude/>
	public class SysSettingsFolderSchema : SysBaseFolderSchema
	{

		#region Constructors: Public

		public SysSettingsFolderSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysSettingsFolderSchema(SysSettingsFolderSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			// SysSettingsSchema points its SysFolder lookup at this UId, so the two must stay
			// equal.
			UId = new Guid("{81996156-45E6-40DE-931E-6DDC6F75CD7E}");
			Name = "SysSettingsFolder";
			ParentSchemaUId = new Guid("{d602bf96-d029-4b07-9755-63c8f5cb5ed5}");
		}

		#endregion

		#region Methods: Public

		public override Entity CreateEntity(UserConnection userConnection) {
			return new SysSettingsFolder(userConnection);
		}

		public override object Clone() {
			return new SysSettingsFolderSchema(this);
		}

		#endregion

	}

	#endregion

}
