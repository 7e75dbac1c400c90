namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Text.RegularExpressions;
	using global::Common.Logging;
	using Norlelia.Common;

	#region Class: PackageStorage

	/// <summary>
	/// Provides work with a package.
	/// </summary>
	/// <remarks>
	/// <para>On initialization, a structure of the packages file system is created, and temporary files are deleted. After that, when saving any of the packages, it's structure is created.</para>
	/// <para>On initialization, topological sorting by package dependency is performed.</para>
	/// </remarks>
	public abstract class PackageStorage : IPackageCompositeStorage
	{

		#region Constants: Protected

		protected const string ResourceManagerName = "Norlelia.Core";

		#endregion

		#region Fields: Private

		private readonly ILog _log = LogManager.GetLogger<PackageStorage>();
		private readonly Collection<Package> _packages = new Collection<Package>();

		/// <summary>
		/// Cache of storage schemas.
		/// </summary>
		private HashSet<SchemaDescriptor> _schemasCache;
		#endregion

		#region Requests

		protected abstract void LoadInternal();
		public abstract IPackageContentProvider GetPackageContentProvider();
		public abstract bool Save(IPackageContentProvider packageContentProvider);

		#endregion

		#region Properties: Internal

		private PackageStorageItemErrors _itemErrors;
		internal PackageStorageItemErrors ItemErrors {
			get {
				return _itemErrors ?? (_itemErrors = new PackageStorageItemErrors());
			}
		}

		#endregion

		#region Properties: Public

		public virtual IEnumerable<Package> Packages {
			get {
				return _packages;
			}
		}

		/// <summary>
		/// Gets the list of schemas stored in this storage.
		/// Only schemas stored in storage will be returned. Schemas stored in outer storage will not be included
		/// in the list.
		/// </summary>
		public IEnumerable<SchemaDescriptor> Schemas {
			get {
				if (_schemasCache == null) {
					AnalyzeHierarchy();
				}
				return _schemasCache;
			}
		}

		private PackageLoadOptions _loadOptions;
		/// <summary>
		/// Gets or sets options for loading the package storage.
		/// </summary>
		public PackageLoadOptions LoadOptions {
			get {
				return _loadOptions ?? (_loadOptions = new PackageLoadOptions());
			}
			set {
				_loadOptions = value;
			}
		}

		#endregion

		#region Events

		public event EventHandler<PackageStoragePackageSavingEventArgs> PackageSaving;
		protected void OnPackageSaving(Package package) {
			PackageSaving.RaiseSafe(this, new PackageStoragePackageSavingEventArgs(package));
		}

		public event EventHandler<PackageStoragePackageSavingEventArgs> PackageSaved;
		protected void OnPackageSaved(Package package) {
			PackageSaved.RaiseSafe(this, new PackageStoragePackageSavingEventArgs(package));
		}

		public event EventHandler<PackageStorageSchemaSavingEventArgs> SchemaSaving;
		protected void OnSchemaSaving(Package package, SchemaDescriptor schema) {
			SchemaSaving.RaiseSafe(this, new PackageStorageSchemaSavingEventArgs(package, schema));
		}

		public event EventHandler<PackageStorageSchemaSavingEventArgs> SchemaSaved;
		protected void OnSchemaSaved(Package package, SchemaDescriptor schema) {
			SchemaSaved.RaiseSafe(this, new PackageStorageSchemaSavingEventArgs(package, schema));
		}

		public event EventHandler<PackageStorageResourceSavingEventArgs> ResourceSaved;
		internal void OnResourceSaved(Package package) {
			ResourceSaved.RaiseSafe(this, new PackageStorageResourceSavingEventArgs(package));
		}

		public event EventHandler<PackageStorageAssemblySavedEventArgs> AssemblySaved;
		protected void OnAssemblySaved(Package package, AssemblyDescriptor assembly) {
			AssemblySaved.RaiseSafe(this, new PackageStorageAssemblySavedEventArgs(package, assembly));
		}

		public event EventHandler<PackageSqlScriptSavedEventArgs> SqlScriptSaved;
		protected void OnSqlScriptSaved(Package package, SqlScriptDescriptor sqlScript) {
			SqlScriptSaved.RaiseSafe(this, new PackageSqlScriptSavedEventArgs(package, sqlScript));
		}

		public event EventHandler<PackageSchemaDataSavedEventArgs> SchemaDataSaved;
		protected void OnSchemaDataSaved(Package package, PackageSchemaDataDescriptor schemaData) {
			SchemaDataSaved.RaiseSafe(this, new PackageSchemaDataSavedEventArgs(package, schemaData));
		}

		public event EventHandler<ItemOperationErrorEventArgs> ItemOperationError;
		private void OnItemOperationError(Descriptor descriptor, Exception exception) {
			ItemOperationError.RaiseSafe(this, new ItemOperationErrorEventArgs(descriptor, exception));
		}

		#endregion

		#region Methods: Private

		private static int GetChangedElements<T>(IEnumerable<Package> packages, Func<Package, IEnumerable<T>> elementsSelector)
			where T : Descriptor {
			return packages.SelectMany(elementsSelector).Count(descriptor => descriptor.IsChanged);
		}

		private void AnalyzeHierarchy() {
			// Packages are walked in reverse topological order; the set built from them has no
			// defined order, so nothing below may rely on that order.
			IEnumerable<Package> storagePackages = GetPackagesOrderByTopology().Reverse();
			_schemasCache = new HashSet<SchemaDescriptor>(storagePackages.SelectMany(p => p.Schemas));
			// Every parent schema must belong to this storage. If one is missing, the cache is
			// reset to null so the next read of Schemas retries the analysis instead of returning
			// a half-built set.
			SchemaDescriptor invalidSchemaDescriptor = _schemasCache.Where(s => s.Parent != null && !_schemasCache.Contains(s.Parent)).FirstOrDefault();
			if (invalidSchemaDescriptor != null) {
				_schemasCache = null;
				throw new ArgumentOutOfRangeException(new LocalizableString(ResourceManagerName, "PackageStorage.Exception.ParentSchemaNotFound"), invalidSchemaDescriptor.FullName);
			}
			// ToDictionary throws on a duplicate UId, so two packages that both hold the same
			// schema identifier stop the analysis here, after the cache has already been assigned.
			Dictionary<Guid, SchemaDescriptor> schemaIndex = _schemasCache.ToDictionary(s => s.UId);
			// For each extending schema, the base is renamed and made abstract, and the extension
			// takes over the base's original name. Other children of the base are re-parented to
			// the extension, so lookups by the original name resolve to the extension.
			foreach (SchemaDescriptor schemaExt in schemaIndex.Values.Where(s => s.ExtendParent)) {
				SchemaDescriptor schemaBase = schemaIndex[schemaExt.Parent.UId];
				// Example: OriginalName "Account" in package "Base" with maintainer "Acme.Dev"
				// gives "Account_Base_Acme_Dev". Dots are replaced so the result stays one
				// identifier.
				schemaBase.Name = (schemaBase.OriginalName + "_" + schemaBase.Package.Name + "_" + schemaBase.Package.Maintainer).Replace(".", "_");
				schemaBase.ForceAbstract = true;
				schemaExt.Name = schemaBase.OriginalName;
				// ToList copies the children first, because reassigning Parent can change
				// DerivedSchemas while it is being enumerated.
				foreach (SchemaDescriptor derivedSchemaDescriptor in schemaBase.DerivedSchemas.Where(s => s != schemaExt).ToList()) {
					derivedSchemaDescriptor.Parent = schemaExt;
				}
			}
		}

		/// <summary>
		/// Generates collections with confilcting packages and schemas.
		/// </summary>
		/// <param name="conflictPaths">Collection with file paths that conflicts while package saving.</param>
		/// <param name="packageNames">Collection of conflicting packages.</param>
		/// <param name="schemaNames">Collection of conflicting schemas</param>
		private void GenerateConflictedObjects(ICollection<string> conflictPaths, Collection<string> packageNames, Collection<string> schemaNames) {
			foreach (string conflictPath in conflictPaths) {
				// Paths are matched with backslash separators. A path that does not match yields
				// an empty string, and that empty name is still added to both collections.
				string packageName = Regex.Match(conflictPath, @"\\Pkg\\(.*)\\Schemas").Groups[1].Value;
				packageNames.Add(packageName);
				string schemaName = Regex.Match(conflictPath, @"\\Schemas\\(.*)\\").Groups[1].Value;
				schemaNames.Add(schemaName);
			}
		}

		/// <summary>
		/// Provides actual hierarchy dependency for packages.
		/// </summary>
		/// <remarks>
		/// It could happend that package has loaded before his parent.
		/// Therefore, after loading, we must try to specify dependencies
		/// </remarks>
		/// <param name="parentPackage">Package that could be a parent for others.</param>
		private void SpecifyPackageDependency(Package parentPackage) {
			foreach (Package package in Packages) {
				if (package != parentPackage) {
					// The dependency list may hold a different Package instance with the same UId,
					// loaded before the real one; it is replaced by the instance kept in this
					// storage.
					Package dependency = package.DependsOn.FirstOrDefault(item => item.UId == parentPackage.UId);
					if (dependency != null && dependency != parentPackage) {
						package.RemoveDependency(dependency);
						package.AddDependency(parentPackage);
					}
				}
			}
		}

		/// <summary>
		/// Specify dependency for sql scripts in packages.
		/// </summary>
		protected virtual void SpecifySqlScriptDependency() {
			Collection<SqlScriptDescriptor> sqlScripts = new Collection<SqlScriptDescriptor>();
			foreach (Package package in Packages) {
				sqlScripts.AddRange(package.SqlScripts);
			}
			// This pass compares every script with every other one, so its cost grows with the
			// square of the total script count across all packages.
			foreach (SqlScriptDescriptor parent in sqlScripts) {
				foreach (SqlScriptDescriptor child in sqlScripts) {
					if (parent != child) {
						SqlScriptDescriptor dependency = child.DependsOnScripts
							.FirstOrDefault(item => item.UId == parent.UId);
						if (dependency != null && dependency != parent) {
							child.RemoveDependency(dependency);
							child.AddDependency(parent);
						}
					}
				}
			}
		}

		private void AddPackageElementChanges(PackageStorageChange packageChange, IEnumerable<Descriptor> descriptors,
				PackageStorageObjectType type) {
			foreach (Descriptor descriptor in descriptors) {
				if (descriptor.IsChanged) {
					PackageStorageChange change = new PackageStorageChange(descriptor.Name, descriptor.UId, type, descriptor.State);
					packageChange.Items.Add(change);
				}
			}
		}

		private void AddPackageResourceChanges(PackageStorageChange packageChange, IEnumerable<PackageResourceDescriptor> descriptors,
				PackageStorageObjectType type) {
			foreach (PackageResourceDescriptor descriptor in descriptors) {
				if (descriptor.IsChanged) {
					PackageStorageChange change = new PackageStorageChange(descriptor.Name, descriptor.UId, type, descriptor.State);
					change.CultureName = descriptor.CultureName;
					if (descriptor.Type == PackageStorageObjectType.SchemaResource) {
						// The cast relies on every descriptor of type SchemaResource being a
						// SchemaResourceDescriptor.
						change.ManagerName = (descriptor as SchemaResourceDescriptor).ManagerName;
					}
					packageChange.Items.Add(change);
				}
			}
		}

		/// <summary>
		/// Removes package from collection.
		/// </summary>
		/// <param name="package">Package to remove.</param>
		protected void Remove(Package package) {
			_packages.Remove(package);
			// Dropping the cache makes the next read of Schemas rebuild the extension hierarchy.
			_schemasCache = null;
		}

		private HashSet<SchemaDescriptor> GetStorageSchemas() {
			HashSet<SchemaDescriptor> storageSchemas = new HashSet<SchemaDescriptor>();
			foreach (Package package in Packages) {
				storageSchemas.AddRange(package.Schemas);
			}
			return storageSchemas;
		}

		private SchemaDescriptor FindPackageSchemaDescriptor(Guid schemaUId, HashSet<SchemaDescriptor> schemas) {
			return schemas.FirstOrDefault(schema => schema.UId == schemaUId);
		}

		/// <summary>
		/// Specifies schema data dependency after all schemas has been loaded.
		/// </summary>
		/// <remarks>
		/// If packages has been loaded before their dependencies, than we must check all dependecies again.
		/// </remarks>
		protected void SpecifyPackageSchemaData() {
			HashSet<SchemaDescriptor> storageSchemas = GetStorageSchemas();
			foreach (Package package in Packages) {
				foreach (PackageSchemaDataDescriptor schemaData in package.PackageData) {
					// Data descriptors may point to a schema instance created before its package
					// was loaded; they are rebound to the instance that this storage holds,
					// matched by UId. If no match is found, the old reference is kept.
					SchemaDescriptor schemaDescriptor = FindPackageSchemaDescriptor(schemaData.Schema.UId, storageSchemas);
					if (schemaDescriptor != null) {
						schemaData.Schema = schemaDescriptor;
					}
				}
			}
		}

		/// <summary>
		/// Removes all packages that are in storage.
		/// </summary>
		protected void Clear() {
			_packages.Clear();
			// The cache is emptied, not nulled, so Schemas returns an empty set and
			// AnalyzeHierarchy does not run again until Add or Remove resets it.
			if (_schemasCache != null) {
				_schemasCache.Clear();
			}
		}

		/// <summary>
		/// Specifies packages dependency after they have been loaded.
		/// Because when all packages interpreted we must recheck all dependecies again.
		/// </summary>
		protected void SpecifyDependencies() {
			foreach (Package package in Packages) {
				SpecifyPackageDependency(package);
			}
		}

		#endregion

		#region Methods: Internal

		internal virtual IEnumerable<Package> GetPackagesOrderByTopology() {
			return _packages.OrderByTopology();
		}

		/// <summary>
		/// Makes all packages resources changed to parent changed state.
		/// </summary>
		/// <remarks>
		/// In UI we ignore changed resources (text), but runtime use that to check if package has changes and should re-save.
		/// This method bridges the gap between two approaches.
		/// </remarks>
		internal virtual void ActualizePackageResourcesState() {
			LogInfoOperationStart();
			foreach (Package package in Packages) {
				// Packages that already have a state other than None are left as they are; only
				// unchanged packages can be raised to Changed.
				if (package == null || package.State != PackageStorageObjectState.None) {
					continue;
				}
				if (GetIsChangedPackageResources(package)) {
					package.State = PackageStorageObjectState.Changed;
				}
			}
			LogInfoOperationEnd();
		}

		/// <summary>
		/// Checks whether any schema or core resource of the package has changes.
		/// </summary>
		protected bool GetIsChangedPackageResources(Package package) {
			if (package.SchemaResources.Any(schemaResource => schemaResource.State != PackageStorageObjectState.None)) {
				return true;
			}
			if (package.CoreResources.Any(coreResource => coreResource.State != PackageStorageObjectState.None)) {
				return true;
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Runs an action for one item and turns any exception into a logged, recorded error plus
		/// an ItemOperationError event, so one failing item does not stop the whole operation.
		/// </summary>
		protected void SafeItemOperation(Descriptor descriptor, Action action) {
			try {
				action();
			} catch (Exception exception) {
				HandleItemOperationException(descriptor, exception);
			}
		}

		protected void HandleItemOperationException(Descriptor descriptor, Exception exception) {
			_log.Error(exception);
			// Each descriptor keeps at most one recorded error.
			ItemErrors.AddIfNotExists(descriptor, exception);
			OnItemOperationError(descriptor, exception);
		}

		#region Logging methods

		internal void LogSaveStart([System.Runtime.CompilerServices.CallerMemberName] string operation = "") {
			// The counts cover only packages flagged as changed. Changed items inside unchanged
			// packages are not counted.
			var changedPackages = Packages.Where(package => package.IsChanged).ToList();
			int totalChangedSchemas = GetChangedElements(changedPackages, package => package.Schemas);
			int totalChangedReferenceAssemblies = GetChangedElements(changedPackages, package => package.ReferenceAssemblies);
			int totalChangedSqlScripts = GetChangedElements(changedPackages, package => package.SqlScripts);
			int totalChangedPackageData = GetChangedElements(changedPackages, package => package.PackageData);
			int totalChangedSchemaResources = GetChangedElements(changedPackages, package => package.SchemaResources);
			int totalChangedCoreResources = GetChangedElements(changedPackages, package => package.CoreResources);
			_log.InfoFormat("--> {0}.{1}: Packages [{2}] Schemas [{3}] ReferenceAssemblies [{4}] SqlScripts [{5}] PackageData [{6}] SchemaResources [{7}] CoreResources [{8}]",
				GetType().Name, operation, changedPackages.Count, totalChangedSchemas, totalChangedReferenceAssemblies, totalChangedSqlScripts,
				totalChangedPackageData, totalChangedSchemaResources, totalChangedCoreResources);
		}

		internal void LogInfoOperationStart([System.Runtime.CompilerServices.CallerMemberName] string operation = "") {
			_log.InfoFormat("--> {0}.{1}", GetType().Name, operation);
		}

		internal void LogInfoOperationStart(Descriptor descriptor, [System.Runtime.CompilerServices.CallerMemberName] string operation = "") {
			_log.InfoFormat("--> {0}.{1} - {2}", GetType().Name, operation, descriptor.Name);
		}

		internal void LogDebugOperationStart(Descriptor descriptor, [System.Runtime.CompilerServices.CallerMemberName] string operation = "") {
			_log.DebugFormat("--> {0}.{1} - {2}", GetType().Name, operation, descriptor.Name);
		}

		internal void LogInfoOperationEnd([System.Runtime.CompilerServices.CallerMemberName] string operation = "") {
			_log.InfoFormat("<-- {0}.{1}", GetType().Name, operation);
		}

		internal void LogInfoOperationEnd(Descriptor descriptor, [System.Runtime.CompilerServices.CallerMemberName] string operation = "") {
			_log.InfoFormat("<-- {0}.{1} - {2}", GetType().Name, operation, descriptor.Name);
		}

		internal void LogDebugOperationEnd(Descriptor descriptor, [System.Runtime.CompilerServices.CallerMemberName] string operation = "") {
			_log.DebugFormat("<-- {0}.{1} - {2}", GetType().Name, operation, descriptor.Name);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Loads packages from current storage.
		/// </summary>
		public void Load() {
			LogInfoOperationStart();
			Clear();
			LoadInternal();
			LogInfoOperationEnd();
		}

		/// <summary>
		/// Loads packages from current storage and returns them.
		/// </summary>
		IEnumerable<Package> IPackageCompositeStorage.LoadFileContentPackages() {
			Load();
			return Packages;
		}

		/// <summary>
		/// Saves packages in root package directory.
		/// </summary>
		public virtual bool Save(IPackageContentProvider packageContentProvider, out PackageStorageChangeCollection changeResults,
				ICollection<string> conflictPaths = null) {
			LogSaveStart();
			Collection<string> packageNames = new Collection<string>();
			Collection<string> schemaNames = new Collection<string>();
			// Conflict paths decide which packages and schemas are forced to save again, matched
			// by name during the PackageSaving and SchemaSaving events.
			if (!conflictPaths.IsNullOrEmpty()) {
				GenerateConflictedObjects(conflictPaths, packageNames, schemaNames);
			}
			PackageStorageChangeCollection currentChangeResults = new PackageStorageChangeCollection();
			// These handlers are added to the storage's own events only for the duration of this
			// call and are removed once the abstract save has finished.
			EventHandler<PackageStoragePackageSavingEventArgs> onPackageSaving = (sender, args) => {
				if (packageNames.Contains(args.Package.Name)) {
					// The state is set before the change is recorded, so the entry carries Forced.
					args.Package.State = PackageStorageObjectState.Forced;
				}
				currentChangeResults.AddChange(args.Package);
			};
			EventHandler<PackageStoragePackageSavingEventArgs> onPackageSaved = (sender, args) => {
				currentChangeResults.AddChange(args.Package);
			};
			EventHandler<PackageStorageSchemaSavingEventArgs> onSchemaSaving = (sender, args) => {
				if (schemaNames.Contains(args.Schema.Name)) {
					args.Schema.State = PackageStorageObjectState.Forced;
				}
				currentChangeResults.AddChange(args.Schema);
			};
			EventHandler<PackageStorageSchemaSavingEventArgs> onSchemaSaved = (sender, args) => {
				currentChangeResults.AddChange(args.Schema);
			};
			EventHandler<PackageStorageAssemblySavedEventArgs> onAssemblySaved = (sender, args) => {
				currentChangeResults.AddChange(args.Assembly);
			};
			EventHandler<PackageSqlScriptSavedEventArgs> onSqlScriptSaved = (sender, args) => {
				currentChangeResults.AddChange(args.SqlScript);
			};
			EventHandler<PackageSchemaDataSavedEventArgs> onSchemaDataSaved = (sender, args) => {
				currentChangeResults.AddChange(args.SchemaData);
			};
			EventHandler<PackageStorageResourceSavingEventArgs> onResourceSaved = (sender, args) => {
				Package package = args.Package;
				// Resource changes are attached under the package entry; that entry is created
				// here if no earlier event added it.
				PackageStorageChange change = currentChangeResults.ForceGetChangeItem(package);
				AddResourceChangesToPackageChanges(package.SchemaResources, change.Items, (descriptor) => new PackageStorageChange((SchemaResourceDescriptor)descriptor));
				AddResourceChangesToPackageChanges(package.CoreResources, change.Items, (descriptor) => new PackageStorageChange((CoreResourceDescriptor)descriptor));
			};
			// The abstract save raises the events above; changeResults is filled only through
			// those handlers.
			PackageSaving += onPackageSaving;
			PackageSaved += onPackageSaved;
			SchemaSaving += onSchemaSaving;
			SchemaSaved += onSchemaSaved;
			AssemblySaved += onAssemblySaved;
			SqlScriptSaved += onSqlScriptSaved;
			SchemaDataSaved += onSchemaDataSaved;
			ResourceSaved += onResourceSaved;
			bool result;
			try {
				result = Save(packageContentProvider);
			} finally {
				PackageSaving -= onPackageSaving;
				PackageSaved -= onPackageSaved;
				SchemaSaving -= onSchemaSaving;
				SchemaSaved -= onSchemaSaved;
				AssemblySaved -= onAssemblySaved;
				SqlScriptSaved -= onSqlScriptSaved;
				SchemaDataSaved -= onSchemaDataSaved;
				ResourceSaved -= onResourceSaved;
			}
			changeResults = currentChangeResults;
			LogInfoOperationEnd();
			return result;
		}

		private void AddResourceChangesToPackageChanges(IEnumerable<PackageResourceDescriptor> resources, PackageStorageChangeCollection changes, 
			Func<PackageResourceDescriptor, PackageStorageChange> createStorageChange) {
			foreach (PackageResourceDescriptor resource in resources) {
				if (resource.IsChanged) {
					PackageStorageChange change = createStorageChange(resource);
					changes.Add(change);
				}
			}
		}

		/// <summary>
		/// Finds a package with the identifier specified.
		/// </summary>
		/// <param name="uid">Package identifier.</param>
		/// <returns><see cref="Package"/> or null.</returns>
		public Package FindPackageByUId(Guid uid) {
			foreach (Package package in Packages) {
				if (package.UId == uid) {
					return package;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns a package by the identifier specified.
		/// </summary>
		/// <param name="uid">Package identifier.</param>
		/// <returns><see cref="Package"/>.</returns>
		public Package GetPackageByUId(Guid uid) {
			Package package = FindPackageByUId(uid);
			if (package != null) {
				return package;
			}
			throw new ItemNotFoundException(new LocalizableString(ResourceManagerName, "PackageStorage.Exception.PackageByUIdNotFound"), uid.ToString());
		}

		/// <summary>
		/// Finds the schema by the identifier specified
		/// </summary>
		/// <param name="uid">Schema identifier.</param>
		/// <returns><see cref="SchemaDescriptor"/> or null.</returns>
		public SchemaDescriptor FindSchemaByUId(Guid uid) {
			foreach (Package package in Packages) {
				SchemaDescriptor schemaDescriptor = package.FindSchemaByUId(uid);
				if (schemaDescriptor != null) {
					return schemaDescriptor;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds a connection with the identifier specified.
		/// </summary>
		/// <param name="uid">Connection identifier.</param>
		/// <returns><see cref="AssemblyDescriptor"/> or null.</returns>
		public AssemblyDescriptor FindReferenceAssemblyByUId(Guid uid) {
			foreach (Package package in Packages) {
				AssemblyDescriptor reference = package.FindReferenceAssemblyByUId(uid);
				if (reference != null) {
					return reference;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds a package.
		/// </summary>
		/// <param name="package">Package.</param>
		/// <param name="replace">Replace package if package with the same <see cref="Package.UId">identifier</see> exists.</param>
		public void Add(Package package, bool replace = true) {
			// With replace set to false, a second package with the same UId can coexist in the
			// list, and lookups by UId return the first one.
			if (replace) {
				Package found = FindPackageByUId(package.UId);
				if (found != null) {
					_packages.Remove(found);
				}
			}
			_packages.Add(package);
			_schemasCache = null;
		}

		/// <summary>
		/// Returns a hierarchy of schemas.
		/// </summary>
		/// <param name="schemaDescriptor">Schema descriptor.</param>
		/// <returns>Collection of schemas.</returns>
		public IEnumerable<SchemaDescriptor> GetHierarchy(SchemaDescriptor schemaDescriptor) {
			// Schemas triggers the hierarchy analysis, which may throw. Because this is an
			// iterator, the check and any exception happen only on the first enumeration, not when
			// the method is called.
			if (!Schemas.Contains(schemaDescriptor)) {
				throw new ArgumentOutOfRangeException("schemaDescriptor");
			}
			SchemaDescriptor schema = schemaDescriptor;
			// The walk ends at a schema with no parent; a cycle in Parent links would never end.
			while (schema != null) {
				yield return schema;
				schema = schema.Parent;
			}
		}

		/// <summary>
		/// Finds a package with the name specified.
		/// </summary>
		/// <param name="name">Package name.</param>
		/// <returns><see cref="Package"/> or null.</returns>
		public Package FindPackageByName(string name) {
			foreach (Package package in Packages) {
				if (package.Name == name) {
					return package;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns a package with the name specified.
		/// </summary>
		/// <param name="packageName">Package name.</param>
		/// <returns><see cref="Package"/>.</returns>
		public Package GetPackageByName(string packageName) {
			Package package = Packages.Find(item => item.Name == packageName);
			if (package != null) {
				return package;
			}
			throw new ItemNotFoundException(packageName);
		}

		/// <summary>
		/// Returns a collection of descriptors in which changes occurred.
		/// </summary>
		/// <returns>Collection of descriptors.</returns>
		public PackageStorageChangeCollection GetPackageStorageChangeCollection() {
			PackageStorageChangeCollection changeCollection = new PackageStorageChangeCollection();
			foreach (Package package in Packages) {
				if (package.IsChanged) {
					PackageStorageChange change = new PackageStorageChange(package.Name, package.UId, PackageStorageObjectType.Package, package.State);
					AddPackageElementChanges(change, package.Schemas, PackageStorageObjectType.Schema);
					AddPackageElementChanges(change, package.ReferenceAssemblies, PackageStorageObjectType.ReferenceAssembly);
					AddPackageElementChanges(change, package.SqlScripts, PackageStorageObjectType.SqlScript);
					AddPackageElementChanges(change, package.PackageData, PackageStorageObjectType.SchemaData);
					AddPackageResourceChanges(change, package.SchemaResources, PackageStorageObjectType.SchemaResource);
					AddPackageResourceChanges(change, package.CoreResources, PackageStorageObjectType.CoreResource);
					changeCollection.Add(change);
				}
			}
			return changeCollection;
		}

		#endregion

	}

	#endregion

	#region Class: PackageStorageChange

	/// <summary>
	/// Represents information about changed elements in packages.
	/// </summary>
	[Serializable]
	public class PackageStorageChange
	{

		#region Fields: Private

		/// <summary>
		/// Id is unique per change instance, unlike UId, which identifies the item itself.
		/// </summary>
		private readonly Guid _id = Guid.NewGuid();

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Creates an instance of changes in a package.
		/// </summary>
		/// <param name="itemName">Metadata item name.</param>
		/// <param name="itemType">Metadata item type.</param>
		/// <param name="state">Type of metadata item changes.</param>
		public PackageStorageChange(string itemName, PackageStorageObjectType itemType, PackageStorageObjectState state) {
			// Every change needs a name, so descriptors with a null or empty Name cannot be
			// recorded.
			if (String.IsNullOrEmpty(itemName)) {
				throw new ArgumentNullOrEmptyException("itemName");
			}
			ItemName = itemName;
			ItemType = itemType;
			Type = state;
		}

		#endregion

		/// <summary>
		/// Creates a instance of changes in a package.
		/// </summary>
		/// <param name="itemName">Metadata item name.</param>
		/// <param name="uid">Metadata item identifier.</param>
		/// <param name="itemType">Metadata item type.</param>
		/// <param name="state">Type of metadata item changes.</param>
		public PackageStorageChange(string itemName, Guid uid, PackageStorageObjectType itemType, PackageStorageObjectState state) : this(itemName, itemType, state) {
			UId = uid;
		}

		internal PackageStorageChange(Descriptor descriptor) : this(descriptor.Name, descriptor.UId, descriptor.Type, descriptor.State) {
		}

		internal PackageStorageChange(SchemaResourceDescriptor resource) : this(resource.Name, resource.UId, resource.Type, resource.State) {
			CultureName = resource.CultureName;
			ManagerName = resource.ManagerName;
		}

		internal PackageStorageChange(CoreResourceDescriptor resource) : this(resource.Name, resource.UId, resource.Type, resource.State) {
			CultureName = resource.CultureName;
		}


		#region Properties: Public

		public Guid Id {
			get {
				return _id;
			}
		}

		/// <summary>
		/// Gets the identifier of the metadata item.
		/// </summary>
		public Guid UId {
			get;
			private set;
		}

		/// <summary>
		/// Gets the name of the metadata item.
		/// </summary>
		public string ItemName {
			get;
			private set;
		}

		/// <summary>
		/// Gets the type of the metadata item.
		/// </summary>
		public PackageStorageObjectType ItemType {
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the activity flag of the metadata item.
		/// </summary>
		public bool IsEnabled {
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the type of changes of the metadata item.
		/// </summary>
		public PackageStorageObjectState Type {
			get;
			set;
		}

		private PackageStorageChangeCollection _items;
		/// <summary>
		/// Gets the collection of descriptors in which changes occurred.
		/// </summary>
		public PackageStorageChangeCollection Items {
			get {
				return _items ?? (_items = new PackageStorageChangeCollection());
			}
		}

		/// <summary>
		/// Gets or sets the name of the resource manager if item type is Resource.
		/// </summary>
		public string ManagerName {
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the name of culture if item type is Resource.
		/// </summary>
		public string CultureName {
			get;
			set;
		}

		#endregion
	}

	#endregion

	#region Class: PackageStorageChangeCollection

	/// <summary>
	/// Represents a collection for storing information about changes of metadata items.
	/// </summary>
	[Serializable]
	public class PackageStorageChangeCollection : Collection<PackageStorageChange>
	{

		private PackageStorageChange Find(Guid uid) {
			return this.FirstOrDefault(item => item.UId == uid);
		}

		internal void AddChange(Descriptor descriptor) {
			// An item with no package is treated as a package itself. Items are nested under their
			// package's entry, created on demand.
			Descriptor packageDescriptor = descriptor.Package ?? descriptor;
			PackageStorageChange packageChange = ForceGetChangeItem(packageDescriptor);
			if (descriptor.Package != null) {
				PackageStorageChange changeItem = packageChange.Items.ForceGetChangeItem(descriptor);
				// ForceGetChangeItem never returns null, so this branch always updates the state
				// and returns.
				if (changeItem != null) {
					changeItem.Type = descriptor.State;
					return;
				}
			} else {
				packageChange.Type = descriptor.State;
			}
		}

		internal void Add(Descriptor descriptor) {
			Add(new PackageStorageChange(descriptor));
		}

		internal PackageStorageChange ForceGetChangeItem(Descriptor descriptor) {
			// Lookup is by UId only; entries made by the name-only constructors have an empty UId
			// and can all match an empty-UId descriptor.
			PackageStorageChange packageChange = Find(descriptor.UId);
			if (packageChange == null) {
				packageChange = new PackageStorageChange(descriptor);
				Add(packageChange);
			}
			return packageChange;
		}

		/// <summary>
		/// Sets the type of changes of metadata items.
		/// </summary>
		/// <param name="changeType">Change type.</param>
		public void SetChangeType(PackageStorageObjectState changeType) {
			foreach (PackageStorageChange change in this) {
				change.Type = changeType;
				// Nested item collections are created lazily, so this recursion builds an empty
				// Items collection for every entry it visits.
				change.Items.SetChangeType(changeType);
			}
		}

		/// <summary>
		/// Finds a metadata item by its name.
		/// </summary>
		/// <param name="itemName">Metadata item name.</param>
		/// <returns>Instance of the class that describe changes in the metadata item or null, if the item is not found.</returns>
		public PackageStorageChange Find(string itemName) {
			foreach (PackageStorageChange change in this) {
				if (change.ItemName == itemName) {
					return change;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds a metadata item by its name and type.
		/// </summary>
		/// <param name="itemName">Metadata item name.</param>
		/// <param name="itemType">Metadata item type.</param>
		/// <returns>Instance of the class that describes changes in the metadata item or null, if the item is not found.</returns>
		public PackageStorageChange Find(string itemName, PackageStorageObjectType itemType) {
			foreach (PackageStorageChange change in this) {
				if (change.ItemName == itemName && change.ItemType == itemType) {
					return change;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds a package to the collection.
		/// </summary>
		/// <param name="itemName">Metadata item name.</param>
		/// <param name="state">Type of metadata item changes.</param>
		public void AddPackage(string itemName, PackageStorageObjectState state) {
			Add(new PackageStorageChange(itemName, PackageStorageObjectType.Package, state));
		}

		/// <summary>
		/// Adds a shema to the collection.
		/// </summary>
		/// <param name="itemName">Metadata item name.</param>
		/// <param name="state">Type of metadata item changes.</param>
		public void AddSchema(string itemName, PackageStorageObjectState state) {
			Add(new PackageStorageChange(itemName, PackageStorageObjectType.Schema, state));
		}

		/// <summary>
		/// Adds an assembly library to the collection.
		/// </summary>
		/// <param name="itemName">Metadata item name.</param>
		/// <param name="state">Type of metadata item changes.</param>
		public void AddAssembly(string itemName, PackageStorageObjectState state) {
			Add(new PackageStorageChange(itemName, PackageStorageObjectType.ReferenceAssembly, state));
		}

		/// <summary>
		/// Adds an SQL script to the collection.
		/// </summary>
		/// <param name="itemName">Metadata item name.</param>
		/// <param name="state">Type of metadata item changes.</param>
		public void AddSqlScript(string itemName, PackageStorageObjectState state) {
			Add(new PackageStorageChange(itemName, PackageStorageObjectType.SqlScript, state));
		}

		/// <summary>
		/// Adds metadata schema data to the collection.
		/// </summary>
		/// <param name="itemName">Metadata item name.</param>
		/// <param name="state">Metadata item state.</param>
		public void AddSchemaData(string itemName, PackageStorageObjectState state) {
			Add(new PackageStorageChange(itemName, PackageStorageObjectType.SchemaData, state));
		}

		public PackageStorageChange ForceGetPackageByItemName(string itemName) {
			// Matches by name regardless of type, so a schema entry with the same name is returned
			// instead of a package entry.
			PackageStorageChange packageChange = Find(itemName);
			if (packageChange == null) {
				packageChange = new PackageStorageChange(itemName, PackageStorageObjectType.Package, PackageStorageObjectState.Changed);
				Add(packageChange);
			}
			return packageChange;
		}

	}

	#endregion

}
