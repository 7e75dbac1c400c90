namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;

	#region Class: SchemaDescriptor

	/// <summary>
	/// Describes a schema of a package.
	/// </summary>
	[Serializable]
	[System.Diagnostics.DebuggerDisplay("Name={Name};State={State}")]
	public class SchemaDescriptor : Descriptor
	{

		#region Fields: Private

		private readonly List<SchemaDescriptor> _derivedSchemas = new List<SchemaDescriptor>();
		private SchemaDescriptor _parent;
		private string _originalName;
		private string _packageName;
		private Guid _packageUId;

		#endregion

		#region Constructors: Public

		public SchemaDescriptor() {
		}

		public SchemaDescriptor(Guid uid, string name) : base(uid, name) {
		}

		#endregion

		#region Properties: Public

		public override PackageStorageObjectType Type {
			get {
				return PackageStorageObjectType.Schema;
			}
		}

		/// <summary>
		/// The name of the schema; the first name given is kept as <see cref="OriginalName"/>.
		/// </summary>
		public override string Name {
			get {
				return base.Name;
			}
			set {
				base.Name = value;
				if (string.IsNullOrEmpty(_originalName)) {
					_originalName = value;
				}
			}
		}

		/// <summary>
		/// The name the schema was loaded with, before a replacing schema took it over.
		/// </summary>
		public string OriginalName {
			get {
				return _originalName;
			}
		}

		/// <summary>
		/// Schema name with the package name, for messages.
		/// </summary>
		public string FullName {
			get {
				return string.IsNullOrEmpty(PackageName) ? Name : string.Concat(PackageName, ".", Name);
			}
		}

		/// <summary>
		/// The parent schema; setting it moves this schema between the derived lists of the parents.
		/// </summary>
		public SchemaDescriptor Parent {
			get {
				return _parent;
			}
			set {
				if (ReferenceEquals(_parent, value)) {
					return;
				}
				if (_parent != null) {
					_parent._derivedSchemas.Remove(this);
				}
				_parent = value;
				if (_parent != null && !_parent._derivedSchemas.Contains(this)) {
					_parent._derivedSchemas.Add(this);
				}
			}
		}

		public Guid ParentSchemaUId {
			get {
				return _parent == null ? Guid.Empty : _parent.UId;
			}
		}

		public IEnumerable<SchemaDescriptor> DerivedSchemas {
			get {
				return _derivedSchemas;
			}
		}

		/// <summary>
		/// Whether the schema replaces its parent (takes its name over).
		/// </summary>
		public bool ExtendParent { get; set; }

		/// <summary>
		/// Set on a replaced base schema, which is no longer used by its own name.
		/// </summary>
		public bool ForceAbstract { get; set; }

		public bool DenyExtending { get; set; }

		public bool IncludeDependenciesSource { get; set; }

		public string ManagerName { get; set; }

		public string Caption { get; set; }

		public string Description { get; set; }

		/// <summary>
		/// Identifier of the schema as the runtime knows it (the UId of the replacing schema of a base).
		/// </summary>
		public Guid RealUId { get; set; }

		public Guid SysPackageId { get; set; }

		public string PackageName {
			get {
				return Package != null ? Package.Name : _packageName;
			}
			set {
				_packageName = value;
			}
		}

		public Guid PackageUId {
			get {
				return Package != null ? Package.UId : _packageUId;
			}
			set {
				_packageUId = value;
			}
		}

		/// <summary>
		/// Name of the package the schema was in before it moved into this one.
		/// </summary>
		public string PreviousPackageName { get; set; }

		public bool IsMoved {
			get {
				return !string.IsNullOrEmpty(PreviousPackageName) && PreviousPackageName != PackageName;
			}
		}

		public DateTime SourceCodeModifiedOnUtc { get; set; }

		#endregion

	}

	#endregion
}
