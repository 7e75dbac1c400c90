/*
 * Exposes one SysAdminUnitIPRange row as typed properties, each reading or writing a named column
 * through the base entity. The linked SysAdminUnit is loaded lazily and cached in _sysAdminUnit,
 * and the id and name setters keep that cache in step.
 */
using System;
using Newtonsoft.Json;

namespace Norlelia.Core.Configuration
{
	#region Class: SysAdminUnitIPRange

	public class SysAdminUnitIPRange : SysBaseEntity
	{

		private SysAdminUnit _sysAdminUnit;

		#region Constructors: Public

		public SysAdminUnitIPRange(UserConnection userConnection)
			: base(userConnection) {
				SchemaName = "SysAdminUnitIPRange";
		}

		public SysAdminUnitIPRange(SysAdminUnitIPRange source)
			: base(source) {
		}

		#endregion

		#region Properties: Public

		public string BeginIP {
			get {
				return GetTypedColumnValue<System.String>("BeginIP");
			}
			set {
				SetColumnValue("BeginIP", value);
			}
		}

		public string EndIP {
			get {
				return GetTypedColumnValue<System.String>("EndIP");
			}
			set {
				SetColumnValue("EndIP", value);
			}
		}

		public System.Guid SysAdminUnitId {
			get {
				return GetTypedColumnValue<System.Guid>("SysAdminUnitId");
			}
			set {
				SetColumnValue("SysAdminUnitId", value);
				// Clearing the cache makes the next SysAdminUnit read fetch the unit for the new
				// id, not the old one.
				_sysAdminUnit = null;
			}
		}

		public string SysAdminUnitName {
			get {
				return GetTypedColumnValue<System.String>("SysAdminUnitName");
			}
			set {
				SetColumnValue("SysAdminUnitName", value);
				if (_sysAdminUnit != null) {
					// Renames an already cached unit to match the display column; nothing is
					// loaded when the cache is empty.
					_sysAdminUnit.Name = value;
				}
			}
		}
	
		public SysAdminUnit SysAdminUnit {
			get {
				// The unit is fetched on the first read and reused after that. If the cast gives
				// null, the next read tries the lookup again.
				return _sysAdminUnit ?? (_sysAdminUnit = LookupColumnEntities.GetEntity("SysAdminUnit") as SysAdminUnit);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysAdminUnitIPRange(this);
		}

		#endregion

	}

	#endregion

}
