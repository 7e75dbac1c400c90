/*
 * Defines the SysPackageSqlScript entity, which exposes its columns as typed properties read and
 * written by column name. Its one reference, SysPackage, is fetched lazily from
 * LookupColumnEntities and cached in a field. Setting SysPackageId clears that cache, so the next
 * read loads the package that matches the new id.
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

	#region Class: SysPackageSqlScript

	/// <exclude/>
	public class SysPackageSqlScript : SysBaseEntity
	{
		#region Constructors: Public
		public SysPackageSqlScript(UserConnection userConnection) : base(userConnection) {
			SchemaName = "SysPackageSqlScript";
		}

		public SysPackageSqlScript(SysPackageSqlScript source) : base(source) {
		}
		#endregion

		#region Properties: Public

		public System.Guid UId {
			get {
				return this.GetTypedColumnValue<System.Guid>("UId");
			}
			set {
				SetColumnValue("UId", value);
			}
		}

		public System.Guid SysPackageId {
			get {
				return this.GetTypedColumnValue<System.Guid>("SysPackageId");
			}
			set {
				SetColumnValue("SysPackageId", value);
				// Without this reset, SysPackage would keep returning the package cached for the
				// previous id.
				_sysPackage = null;
			}
		}

		public string Name {
			get {
				return this.GetTypedColumnValue<string>("Name");
			}
			set {
				SetColumnValue("Name", value);
			}
		}

		private SysPackage _sysPackage;
		public SysPackage SysPackage {
			get {
				// The "as" cast gives null if the lookup returns some other type. A null result is
				// not cached, so each later read repeats the lookup.
				return _sysPackage ?? (_sysPackage = LookupColumnEntities.GetEntity("SysPackage") as SysPackage);
			}
		}

		public Norlelia.Common.DBEngineType DBEngineType {
			get {
				return this.GetTypedColumnValue<Norlelia.Common.DBEngineType>("DBEngineType");
			}
			set {
				SetColumnValue("DBEngineType", value);
			}
		}

		/// <summary>
		/// The value list schema SysPackageSqlScriptInstallType defines the items BeforePackage
		/// with value 0 and AfterPackage with value 1.
		/// </summary>
		public Norlelia.Core.Packages.SysPackageSqlScriptInstallType InstallType {
			get {
				return this.GetTypedColumnValue<Norlelia.Core.Packages.SysPackageSqlScriptInstallType>("InstallType");
			}
			set {
				SetColumnValue("InstallType", value);
			}
		}

		public bool IsChanged {
			get {
				return this.GetTypedColumnValue<bool>("IsChanged");
			}
			set {
				SetColumnValue("IsChanged", value);
			}
		}

		public bool IsLocked {
			get {
				return this.GetTypedColumnValue<bool>("IsLocked");
			}
			set {
				SetColumnValue("IsLocked", value);
			}
		}

		public bool NeedInstall {
			get {
				return this.GetTypedColumnValue<bool>("NeedInstall");
			}
			set {
				SetColumnValue("NeedInstall", value);
			}
		}

		public string LastError {
			get {
				return this.GetTypedColumnValue<string>("LastError");
			}
			set {
				SetColumnValue("LastError", value);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysPackageSqlScript(this);
		}

		#endregion

	}

	#endregion

}
