namespace Norlelia.Core.DesignMode
{
	using System;
	using System.Diagnostics;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Packages;

	/// <summary>
	/// Basic class for storing item metadata.
	/// </summary>
	[DebuggerDisplay("Name = {Name}")]
	public struct ItemDescriptor
	{

		#region Fields: Private

		private string _name;
		private Guid _uid;
		private Guid _parentUid;
		private string _packageName;

		#endregion

		#region Properties: Public

		/// <summary>
		/// Schema name.
		/// </summary>
		public string Name {
			get {
				// Null is replaced by an empty string on read, so Name is never null; being a
				// struct, the cached value is stored only in this copy.
				return _name ?? (_name = string.Empty);
			}
			set {
				_name = value;
			}
		}

		/// <summary>
		/// Schema identifier.
		/// </summary>
		public Guid UId {
			get {
				return _uid;
			}
			set {
				_uid = value;
			}
		}

		/// <summary>
		/// Identifier of the schema resource parent element.
		/// </summary>
		public Guid PackageId {
			get {
				return _parentUid;
			}
			set {
				_parentUid = value;
			}
		}

		/// <summary>
		/// The package name of the schema.
		/// </summary>
		public string PackageName {
			get {
				// Never null when read; an empty name means the schema has no known package.
				return _packageName ?? (_packageName = string.Empty);
			}
			set {
				_packageName = value;
			}
		}

		#endregion
		
		#region Methods: Public

		/// <summary>
		/// Get the instance of the structure from the data loaded by the system schema, including information about the package.
		/// </summary>
		/// <param name="schema">System schema.</param>
		/// <param name="userConnection">User connection.</param>
		public static ItemDescriptor GetFromSchema(Schema schema, UserConnection userConnection) {
			ValidateUtilities.CheckArgumentNull(schema, "schema");
			var descriptor = new ItemDescriptor {
				Name = schema.Name,
				UId = schema.RealUId
			};
			// Without a package UId the package name stays empty.
			if (GuidUtilities.IsNotEmpty(schema.PackageUId)) {
				descriptor.PackageName = WorkspaceUtilities.GetPackageNameByUId(userConnection, schema.PackageUId);
			}
			return descriptor;
		}

		/// <summary>
		/// Get the instance of the structure from the data loaded by the system schema (from the database), including information about the package.
		/// </summary>
		/// <param name="sysSchema">Database schema.</param>
		/// <param name="userConnection">User connection.</param>
		public static ItemDescriptor GetFromSysSchema(SysSchema sysSchema, UserConnection userConnection) {
			ValidateUtilities.CheckArgumentNull(sysSchema, "sysSchema");
			var itemDescriptor = new ItemDescriptor {
				Name = sysSchema.Name,
				UId = sysSchema.UId
			};
			string packageName = string.Empty;
			// A package name already on the schema avoids the two lookups by package id.
			if (StringUtilities.IsNotNullOrEmpty(sysSchema.SysPackageName)) {
				packageName = sysSchema.SysPackageName;
			} else {
				var packageId = sysSchema.SysPackageId;
				// An empty package id leaves the package name empty.
				if (GuidUtilities.IsNotEmpty(packageId)) {
					Guid sysPackageUId = WorkspaceUtilities.GetPackageUIdById(packageId, userConnection);
					packageName = WorkspaceUtilities.GetPackageNameByUId(userConnection, sysPackageUId);
				}
			}
			itemDescriptor.PackageName = packageName;
			return itemDescriptor;
		}

		/// <summary>
		/// Get a package name for a package name specified in the description schema.
		/// </summary>
		/// <param name="schema">Schema.</param>
		/// <param name="packageName">Package name.</param>
		public static ItemDescriptor GetFromSchemaDescriptor(SchemaDescriptor schema, string packageName) {
			ValidateUtilities.CheckArgumentNull(schema, "schema");
			return new ItemDescriptor {
				Name = schema.Name,
				PackageName = packageName,
				UId = schema.UId
			};
		}

		/// <summary>
		/// Get a package name for a package name specified in the description schema.
		/// </summary>
		/// <param name="schema">Schema.</param>
		/// <param name="packageName">Package name.</param>
		/// <param name="schemaId">Identifier of the schema resource parent element.</param>
		public static ItemDescriptor GetFromSchemaDescriptor(SchemaDescriptor schema, string packageName, Guid schemaId) {
			ValidateUtilities.CheckArgumentNull(schema, "schema");
			// The schema id is checked as not empty and is stored as the parent element identifier.
			ValidateUtilities.CheckArgumentEmpty(schemaId, "schemaId");
			return new ItemDescriptor {
				Name = schema.Name,
				PackageName = packageName,
				UId = schema.UId,
				PackageId = schemaId
			};
		}

		#endregion
	}
}
