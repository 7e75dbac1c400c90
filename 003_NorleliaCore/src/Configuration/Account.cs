/*
 * Entity class for the Account schema; it adds no columns of its own and relies on the Name,
 * Description and audit accessors it inherits through SysBaseLookup.
 */
namespace Norlelia.Core.Configuration
{
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.DB;

	#region Class: Account

	/// <exclude/>
	public class Account : SysBaseLookup
	{

		#region Constructors: Public

		public Account(UserConnection userConnection) : base(userConnection)
		{
			// Derived constructor bodies run after base ones, so this value replaces the
			// SchemaName set by SysBaseLookup and SysBaseEntity.
			SchemaName = "Account";
		}

		public Account(Account source) : base(source)
		{
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new Account(this);
		}

		#endregion

	}

	#endregion

}
