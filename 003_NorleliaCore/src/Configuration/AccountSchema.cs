/*
 * Defines the Account schema as a child of SysBaseLookupSchema, keeping every inherited column and
 * only replacing identity and name; CreateEntity pairs it with the Account entity class.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	#region Class: AccountSchema

	/// <exclude/>
	public class AccountSchema : SysBaseLookupSchema
	{

		#region Constructors: Public

		public AccountSchema(Norlelia.Core.Entities.EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public AccountSchema(AccountSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			// Overwrites the UId set by the base overrides; ContactSchema's Account lookup column
			// refers to this same value.
			UId = new Guid("{25D7C1AB-1DE0-4501-B402-02E0E5A72D6E}");
			Name = "Account";
		    // Equals SysBaseLookupSchema's UId.
		    ParentSchemaUId = new Guid("{DD293514-679A-43a5-B682-34F087AF1178}");
		}

		#endregion

		#region Methods: Public

		public override Norlelia.Core.Entities.Entity CreateEntity(UserConnection userConnection) {
			return new Account(userConnection);
		}

		public override object Clone() {
			return new AccountSchema(this);
		}

		#endregion

	}

	#endregion

}
