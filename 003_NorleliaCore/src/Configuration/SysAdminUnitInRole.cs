/*
 * Typed entity over the SysAdminUnitInRole schema that pairs a SysAdminUnitId with a
 * SysAdminUnitRoleId. The related SysAdminUnit is loaded lazily into _sysAdminUnit, and the id and
 * name setters keep that cached lookup in step with the columns.
 */
namespace Norlelia.Core.Configuration
{
	using System;

	/// <exclude/>
	public class SysAdminUnitInRole : SysBaseEntity
	{
		private SysAdminUnit _sysAdminUnit;

		public SysAdminUnitInRole(UserConnection userConnection)
			: base(userConnection)
		{
			SchemaName = "SysAdminUnitInRole";
		}

		public SysAdminUnitInRole(SysAdminUnitInRole source)
			: base(source)
		{
		}

		#region Properties

		public System.Guid SysAdminUnitId {
			get {
				return GetTypedColumnValue<System.Guid>("SysAdminUnitId");
			}
			set {
				SetColumnValue("SysAdminUnitId", value);
				// Dropping the cached lookup makes the next SysAdminUnit read fetch the entity for
				// the new id rather than return the old one.
				_sysAdminUnit = null;
			}
		}

		public string SysAdminUnitName {
			get {
				return GetTypedColumnValue<string>("SysAdminUnitName");
			}
			set {
				SetColumnValue("SysAdminUnitName", value);
				// Only an already loaded lookup is updated; nothing is fetched here.
				if (_sysAdminUnit != null) {
					_sysAdminUnit.Name = value;
				}
			}
		}

		public SysAdminUnit SysAdminUnit {
			get {
				// Whatever GetEntity returns is cached; a null from the cast leaves the field
				// empty, so the next read looks it up again.
				return _sysAdminUnit ??
					(_sysAdminUnit = LookupColumnEntities.GetEntity("SysAdminUnit") as SysAdminUnit);
			}
		}


		public System.Guid SysAdminUnitRoleId {
			get {
				return GetTypedColumnValue<System.Guid>("SysAdminUnitRoleId");
			}
			set {
				SetColumnValue("SysAdminUnitRoleId", value);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone()
		{
			return new SysAdminUnitInRole(this);
		}

		#endregion

	}

}
