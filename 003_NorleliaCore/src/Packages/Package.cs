namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;

	#region Class: Package

	/// <summary>
	/// Describes a package: its schemas, assemblies, SQL scripts, data, resources and the packages it
	/// depends on.
	/// </summary>
	/// <remarks>
	/// A package is a graph node over its dependencies, so a list of packages is put in order with
	/// <c>OrderByTopology</c>; a loop among them is reported by that sorter.
	/// </remarks>
	[Serializable]
	[System.Diagnostics.DebuggerDisplay("Name={Name};State={State}")]
	public class Package : Descriptor, IGraphNode, ISystemPackage
	{

		#region Fields: Private

		private readonly List<SchemaDescriptor> _schemas = new List<SchemaDescriptor>();
		private readonly List<AssemblyDescriptor> _referenceAssemblies = new List<AssemblyDescriptor>();
		private readonly List<SqlScriptDescriptor> _sqlScripts = new List<SqlScriptDescriptor>();
		private readonly List<PackageSchemaDataDescriptor> _packageData = new List<PackageSchemaDataDescriptor>();
		private readonly List<SchemaResourceDescriptor> _schemaResources = new List<SchemaResourceDescriptor>();
		private readonly List<CoreResourceDescriptor> _coreResources = new List<CoreResourceDescriptor>();
		private readonly List<Package> _dependsOn = new List<Package>();
		private readonly List<PackageEntry> _entries = new List<PackageEntry>();
		private readonly List<Package> _provides = new List<Package>();

		[NonSerialized]
		private IPackageContentProvider _packageContentProvider;

		#endregion

		#region Constructors: Public

		public Package() {
		}

		public Package(Guid uid, string name) : base(uid, name) {
		}

		public Package(string name, Version version) {
			Name = name;
			Version = version;
		}

		public Package(string name, Version version, string maintainer) : this(name, version) {
			Maintainer = maintainer;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Version given to a package that names none.
		/// </summary>
		public static Version EmptyVersion {
			get {
				return new Version(0, 0);
			}
		}

		public override PackageStorageObjectType Type {
			get {
				return PackageStorageObjectType.Package;
			}
		}

		/// <summary>
		/// Record identifier of the package in the database (SysPackage.Id).
		/// </summary>
		public Guid Id { get; set; }

		public string Description { get; set; }

		/// <summary>
		/// Version of the package format the package was built with.
		/// </summary>
		public Version Version { get; set; }

		/// <summary>
		/// Longer description of the package.
		/// </summary>
		public string Annotation { get; set; }

		/// <summary>
		/// Whether the package must always be installed.
		/// </summary>
		public bool Essential { get; set; }

		/// <summary>
		/// Packages this package stands in for.
		/// </summary>
		public ICollection<Package> Provides {
			get {
				return _provides;
			}
		}

		public string Maintainer { get; set; }

		/// <summary>
		/// Package version (SysPackage.Version).
		/// </summary>
		public string PackageVersion { get; set; }

		public SysPackageInstallType InstallType { get; set; }

		public Guid RepositoryId { get; set; }

		public int RepositoryRevisionNumber { get; set; }

		public int Position { get; set; }

		public string OriginalName {
			get {
				return OldName ?? Name;
			}
		}

		/// <summary>
		/// Gets or sets whether the package descriptor itself (not only its items) has changed.
		/// </summary>
		public bool IsPackageDescriptorChanged { get; set; }

		/// <summary>
		/// Gets the latest modification time of the package and of its schemas and assemblies.
		/// </summary>
		public DateTime IntegratedModifiedOnUtc {
			get {
				DateTime result = ModifiedOnUtc;
				foreach (Descriptor descriptor in _schemas.Cast<Descriptor>().Concat(_referenceAssemblies)) {
					if (descriptor.ModifiedOnUtc > result) {
						result = descriptor.ModifiedOnUtc;
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Gets or sets the provider of the package content (schema sources, resources, data).
		/// </summary>
		public IPackageContentProvider PackageContentProvider {
			get {
				return _packageContentProvider;
			}
			set {
				_packageContentProvider = value;
			}
		}

		public IEnumerable<SchemaDescriptor> Schemas {
			get {
				return _schemas;
			}
		}

		public IEnumerable<AssemblyDescriptor> ReferenceAssemblies {
			get {
				return _referenceAssemblies;
			}
		}

		public IEnumerable<SqlScriptDescriptor> SqlScripts {
			get {
				return _sqlScripts;
			}
		}

		public IEnumerable<PackageSchemaDataDescriptor> PackageData {
			get {
				return _packageData;
			}
		}

		public IEnumerable<SchemaResourceDescriptor> SchemaResources {
			get {
				return _schemaResources;
			}
		}

		public IEnumerable<CoreResourceDescriptor> CoreResources {
			get {
				return _coreResources;
			}
		}

		/// <summary>
		/// Gets the packages this package depends on.
		/// </summary>
		public IEnumerable<Package> DependsOn {
			get {
				return _dependsOn;
			}
		}

		/// <summary>
		/// Gets the files and folders of the data folder of the package.
		/// </summary>
		public ICollection<PackageEntry> Entries {
			get {
				return _entries;
			}
		}

		/// <summary>
		/// Dependencies as graph edges for topological ordering and loop detection.
		/// </summary>
		public IGraphNode[] LinkedNodes {
			get {
				return _dependsOn.Cast<IGraphNode>().ToArray();
			}
		}

		#endregion

		#region Methods: Private

		private void SetOwner(Descriptor descriptor) {
			descriptor.Package = this;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Self-dependency and repeats are ignored.
		/// </summary>
		public void AddDependency(Package package) {
			if (ReferenceEquals(this, package) || _dependsOn.Contains(package)) {
				return;
			}
			_dependsOn.Add(package);
		}

		public void RemoveDependency(Package package) {
			_dependsOn.Remove(package);
		}

		/// <summary>
		/// Name with version, e.g. "Base (1.0.0.0)".
		/// </summary>
		public string GetVersionName() {
			return Version == null || Version == EmptyVersion ? Name : string.Format("{0} ({1})", Name, Version);
		}

		public IEnumerable<string> GetDependsOnPackageNames() {
			return _dependsOn.Select(package => package.Name).ToList();
		}

		public void AddSchema(SchemaDescriptor schema) {
			SetOwner(schema);
			_schemas.Add(schema);
		}

		public void AddReferenceAssembly(AssemblyDescriptor assembly) {
			SetOwner(assembly);
			_referenceAssemblies.Add(assembly);
		}

		public void AddSqlScript(SqlScriptDescriptor sqlScript) {
			SetOwner(sqlScript);
			_sqlScripts.Add(sqlScript);
		}

		public void AddPackageSchemaData(PackageSchemaDataDescriptor schemaData) {
			SetOwner(schemaData);
			_packageData.Add(schemaData);
		}

		public void AddSchemaResource(SchemaResourceDescriptor resource) {
			SetOwner(resource);
			_schemaResources.Add(resource);
		}

		public void AddCoreResource(CoreResourceDescriptor resource) {
			SetOwner(resource);
			_coreResources.Add(resource);
		}

		public SchemaDescriptor FindSchemaByUId(Guid uid) {
			return _schemas.FirstOrDefault(schema => schema.UId == uid);
		}

		public SchemaDescriptor FindSchemaByName(string name) {
			return _schemas.FirstOrDefault(schema => schema.Name == name);
		}

		public AssemblyDescriptor FindReferenceAssemblyByUId(Guid uid) {
			return _referenceAssemblies.FirstOrDefault(assembly => assembly.UId == uid);
		}

		public SqlScriptDescriptor FindSqlScriptByUId(Guid uid) {
			return _sqlScripts.FirstOrDefault(script => script.UId == uid);
		}

		public SqlScriptDescriptor FindSqlScriptByName(string name) {
			return _sqlScripts.FirstOrDefault(script => script.Name == name);
		}

		public PackageSchemaDataDescriptor FindPackageSchemaDataByUId(Guid uid) {
			return _packageData.FirstOrDefault(data => data.UId == uid);
		}

		public CoreResourceDescriptor FindCoreResource(string name, string cultureName) {
			return _coreResources.FirstOrDefault(resource => resource.Name == name && resource.CultureName == cultureName);
		}

		public SchemaResourceDescriptor FindSchemaResourceWithManager(string name, string managerName, string cultureName) {
			return _schemaResources.FirstOrDefault(resource => resource.Name == name
				&& resource.ManagerName == managerName && resource.CultureName == cultureName);
		}

		public SchemaResourceDescriptor FindSchemaResourceWithoutManager(string name, string cultureName) {
			return _schemaResources.FirstOrDefault(resource => resource.Name == name && resource.CultureName == cultureName);
		}

		/// <summary>
		/// Finds the resource of this package matching one of another package, by name, manager and
		/// culture.
		/// </summary>
		public SchemaResourceDescriptor FindSchemaResource(Package package, SchemaResourceDescriptor resource) {
			return FindSchemaResourceWithManager(resource.Name, resource.ManagerName, resource.CultureName);
		}

		/// <summary>
		/// Finds an element of the type given by its name.
		/// </summary>
		public Descriptor FindElementByName(string name, PackageStorageObjectType type) {
			switch (type) {
				case PackageStorageObjectType.Schema:
					return FindSchemaByName(name);
				case PackageStorageObjectType.Assembly:
					return _referenceAssemblies.FirstOrDefault(assembly => assembly.Name == name);
				case PackageStorageObjectType.SqlScript:
					return FindSqlScriptByName(name);
				case PackageStorageObjectType.Data:
					return _packageData.FirstOrDefault(data => data.Name == name);
				default:
					return null;
			}
		}

		/// <summary>
		/// Marks the package and all its elements as unchanged and unlocked.
		/// </summary>
		public void SetDescriptorNotModifiedAndUnlocked() {
			IEnumerable<Descriptor> elements = new Descriptor[] { this }
				.Concat(_schemas).Concat(_referenceAssemblies).Concat(_sqlScripts).Concat(_packageData)
				.Concat(_schemaResources).Concat(_coreResources);
			foreach (Descriptor descriptor in elements) {
				descriptor.State = PackageStorageObjectState.NotChanged;
				descriptor.IsLocked = false;
			}
		}

		public override string ToString() {
			return Name;
		}

		#endregion

	}

	#endregion
}
