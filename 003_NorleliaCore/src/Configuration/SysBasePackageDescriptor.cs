/*
 * Exposes one SysBasePackageDescriptor row through typed accessors for its UId, Name and
 * SysPackage columns. The linked SysPackage is looked up on first read and cached. Changing
 * SysPackageId drops that cache, and setting SysPackageName renames a cached package.
 */
namespace Norlelia.Core.Configuration {
	#region Class: SysBasePackageDescriptor

	
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.DB;
	using Newtonsoft.Json;
	

	/// <exclude/>
	public class SysBasePackageDescriptor : SysBaseEntity
	{
	
		#region Constructors: Public

		/// <exclude/>
		public SysBasePackageDescriptor(UserConnection userConnection)
			: base(userConnection) {
				// Only this constructor sets SchemaName; the copy constructor leaves it to
				// base(source).
				SchemaName = "SysBasePackageDescriptor";
		}

		
		/// <exclude/>
		public SysBasePackageDescriptor(SysBasePackageDescriptor source)
			: base(source) {
		}
		
		#endregion
		
		#region Properties: Public
		
		private SysPackage _sysPackage;

		/// <exclude/>
		public System.Guid UId {
			get {
				return GetTypedColumnValue<System.Guid>("UId");
			}
			set {
				SetColumnValue("UId", value);
			}
		}
		
		/// <exclude/>
		public string Name {
			get {
				return GetTypedColumnValue<System.String>("Name");
			}
			set {
				SetColumnValue("Name", value);
			}
		}
		
		/// <exclude/>
		public System.Guid SysPackageId {
			get {
				return GetTypedColumnValue<System.Guid>("SysPackageId");
			}
			set {
				SetColumnValue("SysPackageId", value);
				// Without this reset, SysPackage would keep returning the package for the previous
				// id.
				_sysPackage = null;
			}
		}
		
		/// <exclude/>
		public string SysPackageName {
			get {
				return GetTypedColumnValue<System.String>("SysPackageName");
			}
			set {
				SetColumnValue("SysPackageName", value);
				// Syncs the name only if a package is already cached; it never triggers a load.
				if (_sysPackage != null) {
					_sysPackage.Name = value;
				}
			}
		}
		
		/// <exclude/>
		public SysPackage SysPackage {
			get {
				// An empty cache or a failed cast (null) makes the next read look the package up
				// again.
				return _sysPackage ?? (_sysPackage = LookupColumnEntities.GetEntity("SysPackage") as SysPackage);
			}
		}
		
		#endregion
	
		#region Methods: Public
	
		/// <exclude/>
		public override object Clone() {
			// The new copy starts with _sysPackage unset, because the copy constructor never
			// assigns it, so the copy loads its own package on demand.
			return new SysBasePackageDescriptor(this);
		}
		
		#endregion
	}
	#endregion
}
