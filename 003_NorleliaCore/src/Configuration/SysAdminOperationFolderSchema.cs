/*
 * Declares the entity schema of admin operation folders. After the base initialization it sets its
 * own UId, name and parent schema, it creates SysAdminOperationFolder entities, and it clones
 * through its copy constructor.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: SysAdminOperationFolderSchema

	/// <exclude/>
	public class SysAdminOperationFolderSchema : SysBaseFolderSchema
	{

		#region Constructors: Public

		public SysAdminOperationFolderSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysAdminOperationFolderSchema(SysAdminOperationFolderSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new Guid("{A3421CCC-16AB-4EF5-A941-A868BBA1AEFD}");
			Name = "SysAdminOperationFolder";
			// This points at SysBaseFolderSchema, whose InitializeProperties sets this same UId,
			// so this schema builds on the base folder hierarchy.
			ParentSchemaUId = new Guid("{d602bf96-d029-4b07-9755-63c8f5cb5ed5}");
		}

		#endregion

		#region Methods: Public

		public override Entity CreateEntity(UserConnection userConnection) {
			return new SysAdminOperationFolder(userConnection);
		}

		public override object Clone() {
			return new SysAdminOperationFolderSchema(this);
		}

		#endregion

	}

	#endregion

}
