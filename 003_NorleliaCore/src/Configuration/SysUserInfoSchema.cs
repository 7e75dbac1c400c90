/*
 * Declares the entity schema that backs SysUserInfo. Its parent schema uid equals the uid that
 * SysSettingsValueSchema's SysAdminUnit lookup column references. The schema creates SysUserInfo
 * entities bound to itself and offers full and shallow copies.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	#region Class: SysUserInfoSchema

	/// <summary>
	/// Schema of the information on the user of a connection.
	/// </summary>
	public class SysUserInfoSchema : SysAdminUnitSchema
	{

		#region Constructors: Public

		public SysUserInfoSchema(Norlelia.Core.Entities.EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysUserInfoSchema(SysUserInfoSchema source)
			: base(source) {
		}

		/// <summary>
		/// The isShallowClone flag is handed to the base constructor unchanged; CloneShallow passes
		/// true.
		/// </summary>
		public SysUserInfoSchema(SysUserInfoSchema source, bool isShallowClone)
			: base(source, isShallowClone) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new Guid("{86EF57FE-A218-4b7b-A86A-116A8826C9B0}");
			Name = "SysUserInfo";
			ParentSchemaUId = new Guid("{84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C}");
		}

		#endregion

		#region Methods: Public

		public override Norlelia.Core.Entities.Entity CreateEntity(UserConnection userConnection) {
			// Binding the schema instance here means the entity uses this schema, not one looked
			// up by name later.
			return new SysUserInfo(userConnection) { Schema = this };
		}

		public override object Clone() {
			return new SysUserInfoSchema(this);
		}

		public override Norlelia.Core.Entities.EntitySchema CloneShallow() {
			return new SysUserInfoSchema(this, true);
		}

		#endregion

	}

	#endregion

}
