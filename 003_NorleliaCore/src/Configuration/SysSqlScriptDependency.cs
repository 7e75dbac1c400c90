/*
 * Defines the SysSqlScriptDependency entity, which relates two SysPackageSqlScript records through
 * the columns SysSqlScriptId and DependOnSqlScriptId. Each id has a lazily loaded, cached entity
 * reference. The reference comes from LookupColumnEntities under a name without the "Id" suffix,
 * and setting the id clears its cache.
 */
namespace Norlelia.Core.Configuration {

	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Factories;
	using Norlelia.Core.Packages;

	#region Class: SysSqlScriptDependency

	/// <exclude/>
	public class SysSqlScriptDependency : SysBaseEntity
	{
		#region Constructors: Public
		public SysSqlScriptDependency(UserConnection userConnection) : base(userConnection) {
			SchemaName = "SysSqlScriptDependency";
		}

		public SysSqlScriptDependency(SysSqlScriptDependency source) : base(source) {
		}
		#endregion

		#region Properties: Public

		public System.Guid SysSqlScriptId {
			get {
				return this.GetTypedColumnValue<System.Guid>("SysSqlScriptId");
			}
			set {
				SetColumnValue("SysSqlScriptId", value);
				// Clearing the cache makes the next read of SysSqlScript fetch the record for the
				// new id.
				_sysSqlScript = null;
			}
		}

		private SysPackageSqlScript _sysSqlScript;
		public SysPackageSqlScript SysSqlScript {
			get {
				// The lookup key is "SysSqlScript", not the column name "SysSqlScriptId". If the
				// result is missing or not a SysPackageSqlScript, null is returned and nothing is
				// cached.
				return _sysSqlScript ?? (_sysSqlScript = LookupColumnEntities.GetEntity("SysSqlScript") as SysPackageSqlScript);
			}
		}

		public System.Guid DependOnSqlScriptId {
			get {
				return this.GetTypedColumnValue<System.Guid>("DependOnSqlScriptId");
			}
			set {
				SetColumnValue("DependOnSqlScriptId", value);
				// The same invalidation as for SysSqlScriptId, applied to the second reference.
				_dependOnSqlScript = null;
			}
		}

		private SysPackageSqlScript _dependOnSqlScript;
		public SysPackageSqlScript DependOnSqlScript {
			get {
				// This uses the same pattern as SysSqlScript, with the lookup key
				// "DependOnSqlScript" and its own cache field.
				return _dependOnSqlScript ?? (_dependOnSqlScript = LookupColumnEntities.GetEntity("DependOnSqlScript") as SysPackageSqlScript);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysSqlScriptDependency(this);
		}

		#endregion

	}

	#endregion

}
