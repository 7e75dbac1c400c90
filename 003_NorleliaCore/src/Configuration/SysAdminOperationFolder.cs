/*
 * An entity for the "SysAdminOperationFolder" schema that adds no columns. Clone goes through the
 * copy constructor, so a clone keeps this runtime type.
 */
namespace Norlelia.Core.Configuration
{
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	public class SysAdminOperationFolder : SysBaseFolder
	{
		public SysAdminOperationFolder(UserConnection userConnection) : base(userConnection)
		{
			SchemaName = "SysAdminOperationFolder";
		}

		public SysAdminOperationFolder(SysAdminOperationFolder source) : base(source)
		{
		}

		public override object Clone() {
			return new SysAdminOperationFolder(this);
		}
	}
}
