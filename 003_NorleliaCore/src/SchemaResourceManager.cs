/*
 * Serves localized strings and images for one schema through the standard ResourceManager API,
 * caching one ResourceSet per culture in a dictionary guarded by a single lock object. On a cache
 * miss, InternalGetResourceSet reads the schema hierarchy, loads resource rows for those schemas,
 * and groups them per culture in hierarchy order. It then merges same-named rows into a
 * ResourcePackage per culture and serializes each package into a ResourceSet. Design-time reloads
 * follow the same pipeline but read plain rows for one package across all cultures instead of the
 * active ones. Lookups without a culture use GeneralResourceStorage.CurrentCulture; the
 * one-argument overloads go through a resource finder that calls back into this manager.
 */
namespace Norlelia.Core
{
	using System;
	using System.Collections.ObjectModel;
	using System.Text;
	using System.Collections;
	using System.Collections.Generic;
	using System.Resources;
	using System.IO;
	using System.Linq;
	using System.Globalization;
	using Norlelia.Common;
	using Norlelia.Common.Culture;
	using Norlelia.Core.ResourceProviders;
	using Norlelia.Core.Culture;
	using Norlelia.Core.DB;
	using global::Common.Logging;
	
	#region Class: SchemaResourceManager
	
	public class SchemaResourceManager : ResourceManager, IResourceManager
	{
		/// <summary>
		/// Экземпляр логирования.
		/// </summary>
		readonly ILog _log = LogManager.GetLogger(typeof(SchemaResourceManager));
		private readonly UserConnection _userConnection;
		private readonly string _resourceManager;
		/// <summary>
		/// Cache of sets per culture; every read and write of it happens under _lockObject, and
		/// ReleaseAllResources closes and empties it.
		/// </summary>
		private readonly Dictionary<CultureInfo, ResourceSet> _resourceSets;
		/// <summary>
		/// C# lock is reentrant on the same thread, so nested paths such as GetString to
		/// InternalGetResourceSet to AddResourceSet take it again without blocking.
		/// </summary>
		private readonly object _lockObject = new object();
		/// <summary>
		/// Both culture lists are filled on first use and never refreshed for the life of this
		/// instance.
		/// </summary>
		private IEnumerable<AppCultureInfo> _activeCultures;
		private IEnumerable<AppCultureInfo> _allCultures;
		private IResourceFinder _resourceFinder;
		private IAppCultureProvider _appCultureProvider;
		private IHierarchySchemaResourceReader _resourceReader;
		private ISchemaHierarchyReader _schemaHierarchyReader;

		#region Constructors

		public SchemaResourceManager(UserConnection userConnection, string resourceManager) {
			_userConnection = userConnection;
			_resourceManager = resourceManager;
			// Sets the inherited base-name field, so the base class's BaseName reports the manager
			// name.
			BaseNameField = resourceManager;
			_resourceSets = new Dictionary<CultureInfo, ResourceSet>();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Active cultures drive runtime loads and the "already loaded" check in
		/// InitializeResourceSets; all cultures are used only for design-time loads.
		/// </summary>
		private IEnumerable<AppCultureInfo> ActiveCultures {
			get { return _activeCultures ?? (_activeCultures = AppCultureProvider.GetActiveCultures()); }
		}
		private IEnumerable<AppCultureInfo> AllCultures {
			get { return _allCultures ?? (_allCultures = AppCultureProvider.GetAllCultures()); }
		}
		/// <summary>
		/// Virtual, so a derived class can supply another finder; the default is created on first
		/// access.
		/// </summary>
		internal virtual IResourceFinder ResourceFinder {
			get { return _resourceFinder ?? (_resourceFinder = new ResourceFinder()); }
		}
		internal virtual IAppCultureProvider AppCultureProvider {
			get { return _appCultureProvider ?? (_appCultureProvider = new AppCultureProvider(_userConnection)); }
		}
		/// <summary>
		/// Built on first access from the user connection's query executor and app connection, then
		/// reused.
		/// </summary>
		internal virtual IHierarchySchemaResourceReader ResourceReader {
			get {
				if (_resourceReader != null) {
					return _resourceReader;
				}
				var executor = new QueryExecutor(_userConnection);
				_resourceReader = new HierarchySchemaResourceReader(executor, _userConnection.AppConnection);
				return _resourceReader;
			}
		}
		/// <summary>
		/// The setter lets callers replace the reader; otherwise one is built lazily from the
		/// connection's executor, SQL text builder for its DB engine, and app connection.
		/// </summary>
		internal ISchemaHierarchyReader SchemaHierarchyReader {
			get {
				if (_schemaHierarchyReader != null) {
					return _schemaHierarchyReader;
				}
				var executor = new QueryExecutor(_userConnection);
				var sqlTextBuilder = new QuerySqlTextBuilder(_userConnection.DBEngine);
				var appInfo = _userConnection.AppConnection;
				_schemaHierarchyReader = new SchemaHierarchyReader(executor, sqlTextBuilder, appInfo);
				return _schemaHierarchyReader;
			}
			set { _schemaHierarchyReader = value; }
		}

		#endregion

		#region Methods: Private: Resource Sets

		/// <summary>
		/// Keeps the first set stored for a culture. If the culture is absent, rs is stored; if a
		/// different set is already stored, rs is switched through the ref argument to the stored
		/// one. The caller therefore always ends up holding the set that lives in the dictionary.
		/// </summary>
		private void AddResourceSet(Dictionary<CultureInfo, ResourceSet> localResourceSets, CultureInfo culture, ref ResourceSet rs) {
			lock (_lockObject) {
				ResourceSet rsOld;
				if (!localResourceSets.TryGetValue(culture, out rsOld)) {
					localResourceSets.Add(culture, rs);
				} else if (rsOld != rs) {
					if (!localResourceSets.ContainsValue(rs)) {
						// Someone added a different rs then the one stored in the
						// resource set list. Close the recently created one (dispose it). Update the local variable and return updated resource set.
						rs.Dispose();
					}
					rs = rsOld;
				}
			}
		}

		/// <summary>
		/// The manager name doubles as the schema key: a string that parses as a Guid is read as a
		/// schema UId, anything else as a schema name.
		/// </summary>
		private void LoadRuntimeResourcesForSchema(Dictionary<CultureInfo, ResourceSet> localResourceSets) {
			var schemaRealUId = Guid.Empty;
			if (Guid.TryParse(_resourceManager, out schemaRealUId)) {
				LoadRuntimeResourcesForSchemaByUId(localResourceSets, schemaRealUId);
			} else {
				LoadRuntimeResourcesForSchemaByName(localResourceSets, _resourceManager);
			}
		}

		private void LoadRuntimeResourcesForSchemaByName(Dictionary<CultureInfo, ResourceSet> localResourceSets, string schemaName) {
			IEnumerable<Guid> schemaHierarchyIds = SchemaHierarchyReader.ReadSchemaHierarchy(schemaName);
			LoadRuntimeResourcesForSchema(localResourceSets, schemaHierarchyIds);
		}

		private void LoadRuntimeResourcesForSchemaByUId(Dictionary<CultureInfo, ResourceSet> localResourceSets, Guid schemaRealUId) {
			IEnumerable<Guid> schemaHierarchyIds = SchemaHierarchyReader.ReadSchemaHierarchy(schemaRealUId);
			LoadRuntimeResourcesForSchema(localResourceSets, schemaHierarchyIds);
		}

		/// <summary>
		/// An empty hierarchy returns an empty collection without querying. Otherwise the reader
		/// pushes each row into the collection through the Add callback.
		/// </summary>
		private Collection<ResourceData> LoadResourcesForSchemaHierarchy(IEnumerable<Guid> schemaIds) {
			var loadedResources = new Collection<ResourceData>();
			if (schemaIds.IsEmpty()) {
				return loadedResources;
			}
			var resourceFilter = new ResourceFilters {
				SchemaIds = schemaIds
			};
			ResourceReader.ReadHierarchycalResources(resourceFilter, loadedResources.Add);
			return loadedResources;
		}

		/// <summary>
		/// Runtime path, which reads hierarchical resources and builds sets only for the active
		/// cultures.
		/// </summary>
		private void LoadRuntimeResourcesForSchema(Dictionary<CultureInfo, ResourceSet> localResourceSets, IEnumerable<Guid> schemaHierarchyIds) {
			var resources = LoadResourcesForSchemaHierarchy(schemaHierarchyIds);
			ProcessLoadedResources(resources, schemaHierarchyIds, localResourceSets, ActiveCultures);
		}

		private Collection<ResourceData> LoadPlainResourcesForSchemaHierarchy(IEnumerable<Guid> schemaIds, Guid sysPackageId) {
			var loadedResources = new Collection<ResourceData>();
			if (schemaIds.IsEmpty()) {
				return loadedResources;
			}
			ResourceReader.ReadPlainResources(schemaIds, sysPackageId, loadedResources.Add);
			return loadedResources;
		}

		/// <summary>
		/// Design-time path, which reads plain rows of one package and builds sets for every known
		/// culture.
		/// </summary>
		private void LoadDesignTimeResourcesForSchema(Dictionary<CultureInfo, ResourceSet> localResourceSets, IEnumerable<Guid> schemaHierarchyIds, Guid sysPackageId) {
			var resources = LoadPlainResourcesForSchemaHierarchy(schemaHierarchyIds, sysPackageId);
			ProcessLoadedResources(resources, schemaHierarchyIds, localResourceSets, AllCultures);
		}

		/// <summary>
		/// Cultures that already have a stored set keep it, because AddResourceSet never overwrites
		/// an existing entry.
		/// </summary>
		private void ProcessLoadedResources(Collection<ResourceData> resources, IEnumerable<Guid> schemaHierarchyIds, Dictionary<CultureInfo, ResourceSet> localResourceSets,
				IEnumerable<AppCultureInfo> cultures) {
			var preparedResources = PrepareLoadedResources(resources, schemaHierarchyIds, cultures);
			var resourceSets = BuildResourceSets(preparedResources);
			AddResouceSets(localResourceSets, resourceSets);
		}

		/// <summary>
		/// Produces one set for every culture key, including cultures with no rows, which get an
		/// empty set.
		/// </summary>
		private Dictionary<CultureInfo, ResourceSet> BuildResourceSets(Dictionary<CultureInfo, IEnumerable<ResourceData>> preparedResources) {
			var result = new Dictionary<CultureInfo, ResourceSet>();
			foreach (var cultureResources in preparedResources) {
				CultureInfo cultureInfo = cultureResources.Key;
				IEnumerable<ResourceData> resources = cultureResources.Value;
				ResourcePackage resourcePackage = BuildResourcePackage(cultureInfo, resources);
				ResourceSet resourceSet = BuildResourceSet(resourcePackage);
				result.Add(cultureInfo, resourceSet);
			}
			return result;
		}

		private void AddResouceSets(Dictionary<CultureInfo, ResourceSet> localResourceSets, Dictionary<CultureInfo, ResourceSet> sourceResourceSets) {
			foreach (KeyValuePair<CultureInfo, ResourceSet> res in sourceResourceSets) {
				CultureInfo culture = res.Key;
				ResourceSet value = res.Value;
				AddResourceSet(localResourceSets, culture, ref value);
			}
		}

		/// <summary>
		/// Strings copy Value. Image rows decode ImageData as bmp and SvgImage rows as svg. Any
		/// other type throws UnsupportedTypeException.
		/// </summary>
		private ResourceItem ConvertToResourceItem(ResourceData resourceData) {
			try {
				var result = new ResourceItem();
				string resourceName = resourceData.ResourceName;
				var items = resourceData.ResourceType;
				result.Name = resourceName;
				switch (items) {
					case LocalizableResourceType.String:
						result.ItemType = ResourceItemType.String;
						result.StringValue = resourceData.Value;
						break;
					case LocalizableResourceType.Image:
						result.ItemType = ResourceItemType.Image;
						result.ContentType = NorleliaImageContentType.bmp;
						Stream imgStr = new MemoryStream(resourceData.ImageData);
						result.ImageValue = NorleliaImage.FromStream(imgStr);
						break;
					case LocalizableResourceType.SvgImage:
						result.ItemType = ResourceItemType.Image;
						result.ContentType = NorleliaImageContentType.svg;
						using (Stream svgImgStr = new MemoryStream(resourceData.ImageData)) {
							result.ImageValue = NorleliaImage.FromSvgStream(svgImgStr);
						}
						break;
					default:
						throw new UnsupportedTypeException(items.ToString("G"));
				}
				return result;
			} catch (Exception e) {
				_log.ErrorFormat("Error in ConvertToResourceItem. " +
					"CultureId = {0}, ImageData = {1}, PackageId = {2}, PackageName = {3}, ResourceName = {4}, ResourceType = {5}, SchemaId = {6}, SchemaName = {7}, SchemaUId = {8}",
					e, resourceData.CultureId, resourceData.ImageData, resourceData.PackageId, resourceData.PackageName, resourceData.ResourceName, resourceData.ResourceType,
					resourceData.SchemaId, resourceData.SchemaName, resourceData.SchemaUId);
				throw;
			}
		}

		/// <summary>
		/// For each culture, collects rows with matching CultureId and orders them by the schema's
		/// position in the hierarchy rather than by read order. Rows whose SchemaId is not in the
		/// hierarchy are dropped, and every culture gets an entry even when it has no rows.
		/// Example: hierarchy [A, B] with rows B:"x" and A:"y" yields [A row, B row], so in
		/// BuildResourcePackage B's value is applied last and wins.
		/// </summary>
		private Dictionary<CultureInfo, IEnumerable<ResourceData>> PrepareLoadedResources(IEnumerable<ResourceData> resources, IEnumerable<Guid> schemaHierarhy,
				IEnumerable<AppCultureInfo> cultures) {
			var result = new Dictionary<CultureInfo, IEnumerable<ResourceData>>();
			foreach (var appCultureInfo in cultures) {
				IEnumerable<ResourceData> resourcesPerCulture = resources.Where(resourceItem => resourceItem.CultureId.Equals(appCultureInfo.Id));
				var loadedResources = new Collection<ResourceData>();
				foreach (Guid schemaId in schemaHierarhy) {
					IEnumerable<ResourceData> resourcesPerSchema = resourcesPerCulture.Where(resourceItem => schemaId.Equals(resourceItem.SchemaId));
					loadedResources.AddRange(resourcesPerSchema);
				}
				result.Add(appCultureInfo.CultureInfo, loadedResources);
			}
			return result;
		}

		/// <summary>
		/// Merges rows into the root group by Name, using case-sensitive ordinal string equality.
		/// The first row with a name is added, and each later same-named row overwrites the value
		/// of the existing item.
		/// </summary>
		private ResourcePackage BuildResourcePackage(CultureInfo cultureInfo, IEnumerable<ResourceData> schemaResources) {
			var package = new ResourcePackage(cultureInfo);
			ResourceGroup rootGroup = package.RootGroup;
			rootGroup.ItemType = ResourceItemType.String;
			foreach (ResourceData schemaResource in schemaResources) {
				ResourceItem loadedResourceItem = ConvertToResourceItem(schemaResource);
				ResourceItem existingResourceItem = rootGroup.Items.Find(item => item.Name.Equals(loadedResourceItem.Name));
				if (existingResourceItem == null) {
					rootGroup.Items.Add(loadedResourceItem);
				} else if (loadedResourceItem.ItemType == ResourceItemType.String) {
					if (!string.Equals(existingResourceItem.StringValue, loadedResourceItem.StringValue)) {
						existingResourceItem.StringValue = loadedResourceItem.StringValue;
					}
				} else if (loadedResourceItem.ItemType == ResourceItemType.Image) {
					if (!existingResourceItem.ImageValue.Equals(loadedResourceItem.ImageValue)) {
						existingResourceItem.ImageValue = loadedResourceItem.ImageValue;
					}
				} else {
					if (!existingResourceItem.FileValue.Equals(loadedResourceItem.FileValue)) {
						existingResourceItem.FileValue = loadedResourceItem.FileValue;
					}
				}
			}
			return package;
		}

		/// <summary>
		/// A package with no items skips serialization and gets a set backed by the shared empty
		/// reader.
		/// </summary>
		private ResourceSet BuildResourceSet(ResourcePackage resourcePackage) {
			if (!resourcePackage.RootGroup.HasItems) {
				return new ResourceSet(new EmptyResourceReader());
			}
			var resourceBuilder = new ResourceBuilder();
			using (MemoryStream memoryStream = new MemoryStream()) {
				resourceBuilder.BuildResources(resourcePackage, memoryStream);
				// The builder leaves the stream at its end; rewinding lets ResourceSet read the
				// entries from the start.
				memoryStream.Position = 0;
				return new ResourceSet(memoryStream);
			}
		}

		/// <summary>
		/// A culture with no stored set is given an empty one and cached. Later lookups for it then
		/// return immediately instead of reloading the hierarchy.
		/// </summary>
		private ResourceSet SafeGetResourceSet(Dictionary<CultureInfo, ResourceSet> localResourceSets, CultureInfo cultureInfo) {
			ResourceSet result;
			if (localResourceSets.TryGetValue(cultureInfo, out result)) {
				return result;
			}
			result = new ResourceSet(new EmptyResourceReader());
			AddResourceSet(localResourceSets, cultureInfo, ref result);
			return result;
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Ignores createIfNotExists and tryParents. On a miss it reloads the whole hierarchy for
		/// all active cultures into the shared cache; sets already stored are kept. It then returns
		/// the requested culture's set, caching an empty one if the load produced none, so the
		/// result is not null.
		/// </summary>
		protected override ResourceSet InternalGetResourceSet(CultureInfo cultureInfo, bool createIfNotExists, bool tryParents) {
			lock (_lockObject) {
				ResourceSet result;
				_resourceSets.TryGetValue(cultureInfo, out result);
				if (result != null) {
					return result;
				}
				LoadRuntimeResourcesForSchema(_resourceSets);
				return SafeGetResourceSet(_resourceSets, cultureInfo);
			}
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Returns without querying when every active culture already has a set. Otherwise it loads
		/// by the given schema name rather than by the manager name.
		/// </summary>
		internal void InitializeResourceSets(string schemaName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(schemaName, "schemaName");
			lock (_lockObject) {
				if (ActiveCultures.Select(appCultureInfo => appCultureInfo.CultureInfo).All(_resourceSets.ContainsKey)) {
					return;
				}
				LoadRuntimeResourcesForSchemaByName(_resourceSets, schemaName);
			}
		}

		/// <summary>
		/// The lock is held across the release and the reload, so other callers taking the same
		/// lock never observe the emptied cache in between.
		/// </summary>
		internal void ReInitializeResourceSets(string schemaName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(schemaName, "schemaName");
			lock (_lockObject) {
				ReleaseAllResources();
				InitializeResourceSets(schemaName);
			}
		}

		/// <summary>
		/// Replaces all cached sets with design-time ones. With an empty hierarchy no rows are
		/// read, but every culture still receives an empty set.
		/// </summary>
		internal void ReInitializeDesignResourceSets(IEnumerable<Guid> schemaHierarchyIds, Guid sysPackageId) {
			ValidateUtilities.CheckArgumentNull(schemaHierarchyIds, "schemaHierarchyIds");
			lock (_lockObject) {
				ReleaseAllResources();
				LoadDesignTimeResourcesForSchema(_resourceSets, schemaHierarchyIds, sysPackageId);
			}
		}

		#endregion

		#region ResourceManager Members

		/// <summary>
		/// After clearing, the next lookup for any culture triggers a full reload.
		/// </summary>
		public override void ReleaseAllResources() {
			lock (_lockObject) {
				foreach (ResourceSet rs in _resourceSets.Values) {
					rs.Close();
				}
				_resourceSets.Clear();
			}
		}
		
		/// <summary>
		/// Reads only the requested culture's set with no parent-culture fallback; a missing name
		/// yields whatever ResourceSet.GetString returns for it.
		/// </summary>
		public override string GetString(string name, CultureInfo culture) {
			ValidateUtilities.CheckArgumentNullOrEmpty(name, "name");
			culture = culture ?? GeneralResourceStorage.CurrentCulture;
			lock (_lockObject) {				
				ResourceSet rs = InternalGetResourceSet(culture, false, false);
				return (rs == null) ? null : rs.GetString(name);
			}
		}

		/// <summary>
		/// Delegates to the resource finder with the current culture. The finder receives this
		/// manager and may call back into it while the lock is already held.
		/// </summary>
		public override string GetString(string name) {
			ValidateUtilities.CheckArgumentNullOrEmpty(name, "name");
			lock (_lockObject) {
				return ResourceFinder.FindString(this, name, GeneralResourceStorage.CurrentCulture);
			}
		}

		public override object GetObject(string name, CultureInfo culture) {
			ValidateUtilities.CheckArgumentNullOrEmpty(name, "name");
			culture = culture ?? GeneralResourceStorage.CurrentCulture;
			lock (_lockObject) {
				ResourceSet rs = InternalGetResourceSet(culture, false, false);
				return (rs == null) ? null : rs.GetObject(name);
			}
		}

		public override object GetObject(string name) {
			ValidateUtilities.CheckArgumentNullOrEmpty(name, "name");
			lock (_lockObject) {
				return ResourceFinder.FindObject(this, name, GeneralResourceStorage.CurrentCulture);
			}
		}

		/// <summary>
		/// Same as the one-argument overload, but lets the caller choose the culture, defaulting to
		/// the current one when null.
		/// </summary>
		public object GetObjectWithCultureFallback(string name, CultureInfo culture) {
			ValidateUtilities.CheckArgumentNullOrEmpty(name, "name");
			culture = culture ?? GeneralResourceStorage.CurrentCulture;
			lock (_lockObject) {
				return ResourceFinder.FindObject(this, name, culture);
			}
		}

		public string GetStringWithCultureFallback(string name, CultureInfo culture) {
			ValidateUtilities.CheckArgumentNullOrEmpty(name, "name");
			culture = culture ?? GeneralResourceStorage.CurrentCulture;
			lock (_lockObject) {
				return ResourceFinder.FindString(this, name, culture);
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Builds a set from the package and stores it for the package's culture only if none is
		/// cached. If one is cached, the new set is disposed unless it is also stored under another
		/// culture, and the existing set stays in use.
		/// </summary>
		public void AddResource(ResourcePackage resourcePackage) {
			var resourceBuilder = new ResourceBuilder();
			var memoryStream = new MemoryStream();
			resourceBuilder.BuildResources(resourcePackage, memoryStream);
			memoryStream.Position = 0;
			var resourceSet = new ResourceSet(memoryStream);
			AddResourceSet(_resourceSets, resourcePackage.Culture, ref resourceSet);
		}
		
		#endregion

		#region Nested: EmptyResourceReader

		/// <summary>
		/// Reader with no entries, backed by one shared static empty table. Close and Dispose do
		/// nothing, so closing sets built on it releases nothing.
		/// </summary>
		private sealed class EmptyResourceReader : IResourceReader
		{
			private static readonly Hashtable _resources = new Hashtable();

			public IDictionaryEnumerator GetEnumerator() {
				return _resources.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator() {
				return _resources.GetEnumerator();
			}

			public void Close() {}
			public void Dispose() {}
		}

		#endregion
	}
	
	#endregion
}
