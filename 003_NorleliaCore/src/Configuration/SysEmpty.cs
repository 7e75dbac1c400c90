/*
 * Minimal entity class derived straight from Entity rather than SysBaseEntity, exposing only a
 * typed Id accessor with no audit or lookup columns.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.DB;

	#region Class: SysEmpty

	/// <exclude/>
	public class SysEmpty : Entity
	{

		#region Constructors: Public

		public SysEmpty(UserConnection userConnection) : base(userConnection)
		{
			// This SchemaName matches the Name assigned in SysEmptySchema.
			SchemaName = "SysEmpty";
		}

		public SysEmpty(SysEmpty source) : base(source)
		{
		}

		#endregion

		#region Properties: Public

		public System.Guid Id {
			get {
				return GetTypedColumnValue<System.Guid>("Id");
			}
			set {
				SetColumnValue("Id", value);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysEmpty(this);
		}

		#endregion

	}

	#endregion

}
