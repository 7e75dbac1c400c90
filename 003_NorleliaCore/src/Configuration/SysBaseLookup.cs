/*
 * Adds Name and Description text accessors to SysBaseEntity. Account and Contact derive from it,
 * and the name setters in SysBaseEntity and Contact write into this Name on cached entities.
 */
namespace Norlelia.Core.Configuration
{
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.DB;

	#region Class: SysBaseLookup

	/// <exclude/>
	public class SysBaseLookup : SysBaseEntity
	{

		#region Constructors: Public

		public SysBaseLookup(UserConnection userConnection) : base(userConnection)
		{
			SchemaName = "SysBaseLookup";
		}

		public SysBaseLookup(SysBaseLookup source) : base(source)
		{
		}

		#endregion

		#region Properties: Public

		public string Name {
			get {
				return GetTypedColumnValue<string>("Name");
			}
			set {
				// Writes only this entity's column; owners that cache the entity push their lookup
				// name columns through this setter.
				SetColumnValue("Name", value);
			}
		}

		public string Description {
			get {
				return GetTypedColumnValue<string>("Description");
			}
			set {
				SetColumnValue("Description", value);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysBaseLookup(this);
		}

		#endregion

	}

	#endregion

}
