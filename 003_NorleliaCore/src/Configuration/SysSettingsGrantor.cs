/*
 * Entity linking one setting to one admin unit under the SysSettingsGrantor schema. SysSettings
 * creates one for the current user right after inserting a setting. Id setters drop the cached
 * lookup entity so it is resolved again, while name setters update an already cached entity's
 * Name.
 */
namespace Norlelia.Core.Configuration
{
	using System;

	public class SysSettingsGrantor : SysBaseEntity
	{
		#region Constructors: Public

		public SysSettingsGrantor(UserConnection userConnection)
			: base(userConnection) {
			SchemaName = "SysSettingsGrantor";
		}

		public SysSettingsGrantor(SysSettingsGrantor source)
			: base(source) {
		}

		#endregion

		#region Properties: Public

		public Guid SysSettingsId {
			get {
				return GetTypedColumnValue<Guid>("SysSettingsId");
			}
			set {
				SetColumnValue("SysSettingsId", value);
				// Forces the SysSettings property to resolve the entity again from
				// LookupColumnEntities.
				_sysSettings = null;
			}
		}

		public string SysSettingsName {
			get {
				return GetTypedColumnValue<string>("SysSettingsName");
			}
			set {
				SetColumnValue("SysSettingsName", value);
				if (_sysSettings != null) {
					_sysSettings.Name = value;
				}
			}
		}

		private SysSettings _sysSettings;
		public SysSettings SysSettings {
			get {
				// Null when the lookup entity is not a SysSettings.
				return _sysSettings ??
					(_sysSettings = LookupColumnEntities.GetEntity("SysSettings") as SysSettings);
			}
		}

		public Guid SysAdminUnitId {
			get {
				return GetTypedColumnValue<Guid>("SysAdminUnitId");
			}
			set {
				SetColumnValue("SysAdminUnitId", value);
				_sysAdminUnit = null;
			}
		}

		public string SysAdminUnitName {
			get {
				return GetTypedColumnValue<string>("SysAdminUnitName");
			}
			set {
				SetColumnValue("SysAdminUnitName", value);
				if (_sysAdminUnit != null) {
					_sysAdminUnit.Name = value;
				}
			}
		}

		private SysAdminUnit _sysAdminUnit;
		public SysAdminUnit SysAdminUnit {
			get {
				// Null when the lookup entity is not a SysAdminUnit.
				return _sysAdminUnit ??
					(_sysAdminUnit = LookupColumnEntities.GetEntity("SysAdminUnit") as SysAdminUnit);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysSettingsGrantor(this);
		}
		
		#endregion
	}
}
