/*
 * Pairs the SysAdminOperation entity schema with its entity class. The schema runs the base
 * initialization and then sets its own UId, name and parent schema, and it creates
 * SysAdminOperation entities. The entity ties itself to that schema by name. Both classes clone
 * through a copy constructor called from Clone.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: SysAdminOperationSchema

	/// <exclude/>
	public class SysAdminOperationSchema : SysCodeLookupSchema
	{

		#region Constructors: Public

		public SysAdminOperationSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysAdminOperationSchema(SysAdminOperationSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			// The base initialization runs first, so the UId, name and parent UId set below
			// overwrite whatever it assigned.
			base.InitializeProperties();
			UId = new Guid("{C8FD2FD0-1F44-48C7-84E4-045250B9A638}");
			Name = "SysAdminOperation";
			ParentSchemaUId = new Guid("{55728900-40F3-4d1b-B2E9-BD4728B5FAB6}");
		}

		#endregion

		#region Methods: Public

		public override Entity CreateEntity(UserConnection userConnection) {
			return new SysAdminOperation(userConnection);
		}

		public override object Clone() {
			return new SysAdminOperationSchema(this);
		}

		#endregion

	}

	#endregion

	#region Class: SysAdminOperation

	/// <summary>
	/// Administrative operation whose right is granted to admin units.
	/// </summary>
	public class SysAdminOperation : SysCodeLookup
	{

		#region Constructors: Public

		public SysAdminOperation(UserConnection userConnection)
			: base(userConnection) {
			// This is the same name that SysAdminOperationSchema.InitializeProperties gives the
			// schema, which links this entity to it.
			SchemaName = "SysAdminOperation";
		}

		public SysAdminOperation(SysAdminOperation source)
			: base(source) {
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysAdminOperation(this);
		}

		#endregion

	}

	#endregion

}
