/*
 * Maps a row of SysPackage onto typed properties, each of which reads or writes its column by
 * name. Two members are derived rather than stored. IsUnderSourceControl comes from whether
 * SysRepositoryId is set. SysWorkspace is the workspace lookup entity, loaded on first read and
 * cached in a private field that the SysWorkspaceId setter clears. The class defines no schema of
 * its own, so the column names used here must match the SysPackage schema.
 */
namespace Norlelia.Core.Configuration {

	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Packages;

	#region Class: SysPackage

	/// <summary>
	/// A package of a workspace (row of SysPackage).
	/// </summary>
	public class SysPackage : SysBaseEntity
	{
		#region Constructors: Public
		public SysPackage(UserConnection userConnection) : base(userConnection) {
			SchemaName = "SysPackage";
		}

		public SysPackage(SysPackage source) : base(source) {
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

		public string Name {
			get {
				return this.GetTypedColumnValue<string>("Name");
			}
			set {
				SetColumnValue("Name", value);
			}
		}

		public string Version {
			get {
				return this.GetTypedColumnValue<string>("Version");
			}
			set {
				SetColumnValue("Version", value);
			}
		}

		public string Maintainer {
			get {
				return this.GetTypedColumnValue<string>("Maintainer");
			}
			set {
				SetColumnValue("Maintainer", value);
			}
		}

		public string Description {
			get {
				return this.GetTypedColumnValue<string>("Description");
			}
			set {
				SetColumnValue("Description", value);
			}
		}

		public Norlelia.Core.Packages.SysPackageInstallType InstallType {
			get {
				return this.GetTypedColumnValue<Norlelia.Core.Packages.SysPackageInstallType>("InstallType");
			}
			set {
				SetColumnValue("InstallType", value);
			}
		}

		public System.Guid SysRepositoryId {
			get {
				return this.GetTypedColumnValue<System.Guid>("SysRepositoryId");
			}
			set {
				SetColumnValue("SysRepositoryId", value);
			}
		}

		public int RepositoryRevisionNumber {
			get {
				return this.GetTypedColumnValue<int>("RepositoryRevisionNumber");
			}
			set {
				SetColumnValue("RepositoryRevisionNumber", value);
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

		/// <summary>
		/// Whether the package is bound to a source control repository.
		/// </summary>
		public bool IsUnderSourceControl {
			get {
				// Only Guid.Empty counts as "no repository". For example, a package whose
				// SysRepositoryId is Guid.Empty yields false, and any other id yields true.
				return SysRepositoryId != Guid.Empty;
			}
		}

		/// <summary>
		/// Clearing the cached workspace makes the next SysWorkspace read look it up again.
		/// </summary>
		public System.Guid SysWorkspaceId {
			get {
				return this.GetTypedColumnValue<System.Guid>("SysWorkspaceId");
			}
			set {
				SetColumnValue("SysWorkspaceId", value);
				// Dropping the cache after the id changes keeps SysWorkspace from returning the
				// workspace of the previous id.
				_sysWorkspace = null;
			}
		}

		/// <summary>
		/// Null until SysWorkspace is first read, and reset to null whenever SysWorkspaceId is set.
		/// </summary>
		private SysWorkspace _sysWorkspace;
		/// <summary>
		/// Workspace of the package, loaded lazily.
		/// </summary>
		public SysWorkspace SysWorkspace {
			get {
				// If GetEntity returns null or an object that is not a SysWorkspace, the `as` cast
				// gives null. Nothing is cached in that case, so the next read asks GetEntity
				// again.
				return _sysWorkspace ?? (_sysWorkspace = LookupColumnEntities.GetEntity("SysWorkspace") as SysWorkspace);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			// The copy constructor does not copy _sysWorkspace, so a clone starts with an empty
			// cache and loads its workspace on its own first read.
			return new SysPackage(this);
		}

		#endregion

	}

	#endregion

}
