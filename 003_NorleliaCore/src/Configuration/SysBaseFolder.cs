/*
 * Pairs the base folder schema with its entity. The schema sets its UId, name and parent after the
 * base initialization and creates SysBaseFolder entities, and the entity ties itself to that
 * schema by name. The schema is marked IsVirtual. Its UId is the parent UId that
 * SysAdminOperationFolderSchema points at.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: SysBaseFolderSchema

	/// <exclude/>
	[IsVirtual]
	public class SysBaseFolderSchema : SysHierarchicalLookupSchema
	{

		#region Constructors: Public

		public SysBaseFolderSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysBaseFolderSchema(SysBaseFolderSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			// The base initialization runs first, so the three values below overwrite it.
			base.InitializeProperties();
			// SysAdminOperationFolderSchema names this UId as its ParentSchemaUId, so this value
			// and that reference have to stay in step.
			UId = new Guid("{d602bf96-d029-4b07-9755-63c8f5cb5ed5}");
			Name = "SysBaseFolder";
			ParentSchemaUId = new Guid("{3554AEAC-8CFE-4bd3-B349-019B58126D48}");
		}

		#endregion

		#region Methods: Public

		public override Entity CreateEntity(UserConnection userConnection) {
			return new SysBaseFolder(userConnection);
		}

		public override object Clone() {
			return new SysBaseFolderSchema(this);
		}

		#endregion

	}

	#endregion

	#region Class: SysBaseFolder

	/// <summary>
	/// Folder of a hierarchy of folders; the folders of settings and of admin operations derive from
	/// it.
	/// </summary>
	public class SysBaseFolder : SysHierarchicalLookup
	{

		#region Constructors: Public

		public SysBaseFolder(UserConnection userConnection)
			: base(userConnection) {
			SchemaName = "SysBaseFolder";
		}

		public SysBaseFolder(SysBaseFolder source)
			: base(source) {
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysBaseFolder(this);
		}

		#endregion

	}

	#endregion

}
