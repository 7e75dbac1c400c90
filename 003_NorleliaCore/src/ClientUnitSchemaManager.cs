/*
 * Manages client unit schemas. It builds runtime instances from meta data, optionally reusing
 * cached ones, and saves dependencies, script and styles through package content savers. After a
 * save it keeps the include-dependency sources in step. A static set of identifiers marks items
 * whose cached instance is stale: InternalSaveSchema adds to it, and GetInstance rebuilds and
 * unmarks those items on their next lookup. ActualizeItemDescriptor hashes the script, the styles
 * and the localizable strings into the item descriptor.
 */
namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using System.Reflection;
	using System.Text;
	using Norlelia.Common;
	using Norlelia.Core.CodeGeneration;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.DesignMode;
	using Norlelia.Core.Factories;
	using Norlelia.Core.Packages;
	using Norlelia.Core.Process;
	using Norlelia.Core.Process.Configuration;

	/// <summary>
	/// Project schema manager.
	/// </summary>
	public class ClientUnitSchemaManager : FileSystemEnabledSchemaManager<ClientUnitSchema>
	{
		/// <summary>
		/// The set is static, so a save through any manager instance marks items stale for every
		/// instance. Each identifier here forces one rebuild from meta data in GetInstance.
		/// </summary>
		private static readonly HashSet<Guid> _cachedManagerItems = new HashSet<Guid>();

		#region Constants: Private
		/// <summary>
		/// Used as both the SysSchema column name and its alias, so that SelectCustomProperties and
		/// the data reader overload of SetCustomProperties match.
		/// </summary>
		private const string SysSchemaIncludeDependenciesSourceParameterName = "IncludeDependenciesSource";
		#endregion

		#region Constructors: Internal

		/// <summary>
		/// Chains to the public constructor, so Namespace is set before the factory is stored.
		/// </summary>
		internal ClientUnitSchemaManager(IDesignModeFactory factory)
			: this() {
			DesignModeFactory = factory;
		}

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="ClientUnitSchemaManager"/> class.
		/// </summary>
		public ClientUnitSchemaManager() {
			Namespace = "Norlelia.Configuration";
		}

		#endregion

		#region Properties: Private

		private HashSet<Guid> CachedManagerItems { get { return _cachedManagerItems; } }

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Schema type name.
		/// </summary>
		protected override string ItemTypeName { get { return "ClientUnit"; } }

		#endregion

		#region Properties: Public

		/// <summary>
		/// Name of <see cref="ClientUnitSchemaManager"/> that is displayed in user interface.
		/// </summary>
		public override string ItemCaption {
			get {
				return new LocalizableString("Norlelia.Core",
					"ClientUnitSchemaManager.ItemCaption");
			}
		}

		/// <summary>
		/// Stays null until HashFunc is first read.
		/// </summary>
		private Func<byte[], string> _hashFunc;

		/// <summary>
		/// Falls back lazily to the MD5 hash from FileUtilities. The setter rejects null, so the
		/// getter never hands out a null function.
		/// </summary>
		public Func<byte[], string> HashFunc {
			get {
				return _hashFunc ?? (_hashFunc = FileUtilities.GetMD5Hash);
			}
			internal set {
				if (value == null) {
					throw new ArgumentNullOrEmptyException(nameof(HashFunc));
				}
				_hashFunc = value;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Rebuilds the instance when none exists yet or when a save marked the item stale, then
		/// unmarks it. For example, after saving schema X, the first lookup rebuilds X and the
		/// second returns the stored instance.
		/// </summary>
		private ClientUnitSchema GetInstance(ISchemaManagerItem<ClientUnitSchema> item) {
			if (!item.IsInstanceInitialized || CachedManagerItems.Contains(item.UId)) {
				item.Instance = CreateRuntimeSchemaFromMetaData(item.UId, AppConnection.SystemUserConnection);
				CachedManagerItems.Remove(item.UId);
			}
			return item.Instance;
		}

		/// <summary>
		/// Returns null for an unknown identifier. GetInstanceByUId turns that null into
		/// ItemNotFoundException.
		/// </summary>
		private ClientUnitSchema GetInstanceFromCache(Guid uid) {
			ISchemaManagerItem<ClientUnitSchema> item = FindItemByUId(uid);
			return item != null ? GetInstance(item) : null;
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Generation of source files of the client unit schema, using <see cref="SchemaCodeGenerator{ClientUnitSchema}"/>.
		/// </summary>
		/// <param name="schema">Creating client unit schema.</param>
		/// <param name="schemaId">Creating client unit schema identifier.</param>
		/// <param name="userConnection">Database connection.</param>
		/// <returns>True, if source files generated successfully, otherwise - false.</returns>
		protected override bool GenerateSchemaSources(ClientUnitSchema schema, Guid schemaId, UserConnection userConnection) {
			// Reports success without producing any source files.
			return true;
		}

		protected override ClientUnitSchema InitializeDefSchema() {
			return new ClientUnitSchema(this);
		}

		protected override bool InternalSaveSchema(ISchemaManagerItem<ClientUnitSchema> designItem, Guid packageUId,
				bool removeDesignItem, UserConnection userConnection, bool generateBundles, bool validateNamePrefixes = true,
				bool lockSchemaInSourceControlStorage = false) {
			// Base save runs first. The stale set and the combined sources are touched only when
			// it succeeds.
			bool result = base.InternalSaveSchema(designItem, packageUId, removeDesignItem, userConnection, generateBundles,
				validateNamePrefixes, lockSchemaInSourceControlStorage);
			if (result) {
				// Items with the same name are taken from both AllItems and Items. Overlap between
				// the two does no harm, because the set keeps one entry per identifier.
				var itemsToClean = AllItems.Where(item => item.Name == designItem.Name);
				List<ISchemaManagerItem<ClientUnitSchema>> itemsToCache = new List<ISchemaManagerItem<ClientUnitSchema>>();
				itemsToCache.AddRange(itemsToClean);
				itemsToCache.AddRange(Items.Where(item => item.Name == designItem.Name));
				foreach (ISchemaManagerItem<ClientUnitSchema> item in itemsToCache) {
					CachedManagerItems.Add(item.UId);
				}
				ClientUnitSchema instance = designItem.Instance;
				// A schema that includes dependency sources gets its combined source saved and the
				// include-dependency data reloaded. Otherwise the whole include-dependency source
				// set is regenerated, but only when bundles were requested and the application
				// uses those sources.
				if (instance.IncludeDependenciesSource) {
					ICombinedSourceSchemaProvider provider = CreateCombinedSourceSchemaProvider();
					provider.SaveCombinedSchemaSource(userConnection, instance);
					IIncludeDependencySourcesManager includeDependencySourcesManager =
					GetIncludeDependencySourcesManager(provider);
					includeDependencySourcesManager.ReloadData();
				} else if (generateBundles && AppConnection.UseIncludeDependenciesSource) {
					ICombinedSchemaGenerator generator = CreateCombinedSchemaGenerator();
					generator.RegenerateIncludeDependencySources(false);
				}
			}
			return result;
		}

		protected override void SaveSchemaContent(ISchemaManagerItem<ClientUnitSchema> item)
		{
			// The descriptor is taken from the instance before SaveJs and SaveLess empty its Body,
			// Less and Css. Building it afterwards would see empty content.
			SaveDependencies(item);
			ItemDescriptor descriptor = ItemDescriptor.GetFromSchema(item.Instance, SystemUserConnection);
			SaveJs(item, descriptor);
			SaveLess(item, descriptor);
		}

		protected override ISchemaManagerItem<ClientUnitSchema> CreateItem() {
			// Every item gets the client unit descriptor type. SaveDependencies and
			// ActualizeItemDescriptor cast to that type and would throw with any other.
			return new SchemaManagerItem<ClientUnitSchema>(this) {
				Descriptor = new ClientUnitSchemaManagerItemDescriptor()
			};
		}

		protected override void SetCustomProperties(SysSchema schema, ClientUnitSchema instance)
		{
			// IncludeDependenciesSource is copied from the instance into the SysSchema row.
			schema.IncludeDependenciesSource = instance.IncludeDependenciesSource;
		}

		protected override void SetCustomProperties(ISchemaManagerItem<ClientUnitSchema> item, ClientUnitSchema instance)
		{
			// The same flag is mirrored from the instance onto the manager item.
			item.IncludeDependenciesSource = instance.IncludeDependenciesSource;
		}

		protected override void SelectCustomProperties(Select select)
		{
			// Adds the flag column to the item query, so that the data reader overload can read it
			// by the same alias.
			select.Column("SysSchema", SysSchemaIncludeDependenciesSourceParameterName)
				.As(SysSchemaIncludeDependenciesSourceParameterName);
		}

		protected override void SetCustomProperties(ISchemaManagerItem<ClientUnitSchema> item, IDataReader dr)
		{
			item.IncludeDependenciesSource = DBUtilities.GetColumnValue<bool>(dr, SysSchemaIncludeDependenciesSourceParameterName);
		}

		/// <summary>
		/// Saves client unit dependencies.
		/// </summary>
		/// <param name="designItem"><see cref="DesignItem"/> instance.</param>
		protected void SaveDependencies(ISchemaManagerItem<ClientUnitSchema> designItem) {
			// This cast relies on CreateItem having assigned a
			// ClientUnitSchemaManagerItemDescriptor.
			ClientUnitSchemaManagerItemDescriptor descriptor = (ClientUnitSchemaManagerItemDescriptor)designItem.Descriptor;
			GetSchemaContentSaver(designItem.PackageUId, saver => {
				saver.SaveDependencies(designItem, descriptor.Dependencies);
			});
		}

		/// <summary>
		/// Saves client unit code.
		/// </summary>
		/// <param name="designItem"><see cref="DesignItem"/> instance.</param>
		protected void SaveJs(ISchemaManagerItem<ClientUnitSchema> designItem, ItemDescriptor item) {
			GetSchemaContentSaver(designItem.PackageUId, saver => {
				// Streams the body to the package saver. Body is emptied once the saver callback
				// has been set up, so any later reader of the instance sees an empty body.
				using (var stream = designItem.Instance.Body.ToStream()) {
					saver.SaveJs(item, stream);
				}
			});
			designItem.Instance.Body = string.Empty;
		}

		/// <summary>
		/// Saves client unit less styles.
		/// </summary>
		/// <param name="designItem"><see cref="DesignItem"/> instance.</param>
		protected void SaveLess(ISchemaManagerItem<ClientUnitSchema> designItem, ItemDescriptor item) {
			GetSchemaContentSaver(designItem.PackageUId, saver => {
				using (var stream = designItem.Instance.Less.ToStream()) {
					saver.SaveLess(item, stream);
				}
			});
			// Both Less and Css are cleared, although only Less was written to the saver.
			designItem.Instance.Less = String.Empty;
			designItem.Instance.Css = string.Empty;
		}

		internal virtual ICombinedSourceSchemaProvider CreateCombinedSourceSchemaProvider() {
			return CombinedSourceSchemaProviderFactory.CreateInstance();
		}

		internal virtual IIncludeDependencySourcesManager GetIncludeDependencySourcesManager(
				ICombinedSourceSchemaProvider provider) {
			// Creates a fresh provider when none is passed.
			return IncludeDependencySourcesManager.Instance(AppConnection.SystemUserConnection,
				provider ?? CreateCombinedSourceSchemaProvider());
		}

		internal virtual ICombinedSchemaGenerator CreateCombinedSchemaGenerator() {
			return new ClientUnitUtilities(AppConnection);
		}

		/// <summary>
		/// When forceUseCache is set, the cache path is taken regardless of
		/// AppConnection.UseClientUnitInstanceCache, unlike the public overload.
		/// </summary>
		internal virtual ClientUnitSchema FindInstanceByUId(Guid uid, bool forceUseCache) {
			return forceUseCache
				? GetInstanceFromCache(uid)
				: CreateRuntimeSchemaFromMetaData(uid, AppConnection.SystemUserConnection);
		}

		#endregion

		protected internal override void ActualizeSchemaDifferencePackage(
			JsonDataDifferencePackage differencePackage) {
			// If the package has no difference for this prefixed key, a Remove operation carrying
			// the JSON string "null" is added. Afterwards the package holds an entry for the key
			// either way.
			var propertyChangedKey = $"{DifferencePackagePrefix}HD12";
			if (!differencePackage.HasDifferenceItem(propertyChangedKey)) {
				differencePackage.Differences.Add(new JsonDataDifferenceItem(JsonDataDifferenceOperation.Remove,
					propertyChangedKey, "\"null\""));
			}
		}

		#region Methods: Public

		/// <summary>
		/// Returns generator for specified project schema.
		/// </summary>
		/// <param name="userConnection">Database connection.</param>
		public override SchemaCodeGenerator<ClientUnitSchema> GetGenerator(UserConnection userConnection) {
			return new ClientUnitSchemaGenerator(userConnection, Namespace);
		}

		public override ClientUnitSchema FindInstanceByName(string name) {
			ISchemaManagerItem<ClientUnitSchema> item = FindItemByName(name);
			if (item == null) {
				return null;
			}
			// With the instance cache on, instances are reused through GetInstance. With it off,
			// every call builds a new instance from meta data.
			return AppConnection.UseClientUnitInstanceCache 
				? GetInstance(item) 
				: CreateRuntimeSchemaFromMetaData(item.UId, AppConnection.SystemUserConnection);
		}

		/// <summary>
		/// Returns an instance of the project schema.
		/// </summary>
		/// <param name="name">The name of the project schema instance.</param>
		/// <returns><see cref="ClientUnitSchema"/> instance.</returns>
		public override ClientUnitSchema GetInstanceByName(string name) {
			ClientUnitSchema result = FindInstanceByName(name);
			if (result == null) {
				throw new ItemNotFoundException(name);
			}
			return result;
		}

		/// <summary>
		/// Returns project schema instance.
		/// </summary>
		/// <param name="uid">The project schema instance identifier.</param>
		/// <returns>Project schema instance.</returns>
		public override ClientUnitSchema FindInstanceByUId(Guid uid) {
			return AppConnection.UseClientUnitInstanceCache
				? GetInstanceFromCache(uid)
				: CreateRuntimeSchemaFromMetaData(uid, AppConnection.SystemUserConnection);
		}

		/// <summary>
		/// Returns an instance of the project schema by the SysSchemaUId.
		/// </summary>
		/// <param name="uid">The project schema instance identifier.</param>
		/// <returns><see cref="ClientUnitSchema"/> instance.</returns>
		public override ClientUnitSchema GetInstanceByUId(Guid uid) {
			ClientUnitSchema result = FindInstanceByUId(uid);
			if (result == null) {
				throw new ItemNotFoundException(uid.ToString());
			}
			return result;
		}

		/// <summary>
		/// Generates <see cref="ClientUnitSchema"/> instance and initializes it with values
		/// from the xml row (<see cref="SchemaManagerItem.MetaInformation"/>).
		/// </summary>
		/// <param name="schemaManagerItem">Current schema manager entry.</param>
		/// <param name="assembly">.NET assembly instance.</param>
		/// <returns><see cref="ClientUnitSchema"/> instance.</returns>
		public override IManagerItemInstance InitializeSchema(ISchemaManagerItem schemaManagerItem, Assembly assembly) {
			// The assembly is not used; the instance is built from meta data by the item
			// identifier.
			return GetInstanceFromMetaData(schemaManagerItem.UId);
		}

		/// <summary>
		/// Actualizes the descriptor of the specified schema manager item.
		/// </summary>
		public override void ActualizeItemDescriptor(ISchemaManagerItem item) {
			base.ActualizeItemDescriptor(item);
			var descriptor = (ClientUnitSchemaManagerItemDescriptor)item.Descriptor;
			var schema = (ClientUnitSchema) item.Instance;
			// Body and Css are written back to back into one buffer and hashed together, with null
			// counting as empty. For example, Body "a" with Css "b" hashes the same bytes as Body
			// "ab" with an empty Css.
			using (var stream = new System.IO.MemoryStream()) {
				var bodyString = schema.Body ?? string.Empty;
				stream.Write(bodyString, Encoding.UTF8.GetBytes);
				var cssString = schema.Css ?? string.Empty;
				stream.Write(cssString, Encoding.UTF8.GetBytes);
				descriptor.BodyHash = HashFunc(stream.ToArray());
			}
			using (var localizableStringsStream = new System.IO.MemoryStream()) {
				// Each string contributes "Name:" followed by its value, or nothing when the value
				// is absent, in collection order. For example, A="x" followed by B with no value
				// gives the bytes "A:xB:". Reordering the strings changes the hash.
				foreach (var localizableString in schema.LocalizableStrings) {
					localizableStringsStream.Write($@"{localizableString.Name}:",Encoding.UTF8.GetBytes);
					var localizationString = localizableString.Value.HasValue
						? localizableString.Value.Value
						: string.Empty;
					localizableStringsStream.Write(localizationString, Encoding.UTF8.GetBytes);
				}
				descriptor.LocalizableStringsHash = HashFunc(localizableStringsStream.ToArray());
			}
			descriptor.SchemaType = schema.SchemaType;
			// HasCss depends only on Css being non-empty.
			descriptor.HasCss = schema.Css.IsNotNullOrEmpty();
			descriptor.Messages = schema.Messages;
			descriptor.Dependencies = schema.Dependencies;
		}

		public override ISchemaManagerItem<ClientUnitSchema> CreateDesignSchema(
			UserConnection userConnection, Guid parentSchemaUId, Guid packageUId, bool extendParent) {
			var item = base.CreateDesignSchema(userConnection, parentSchemaUId, packageUId, extendParent);
			var createdSchema = item.Instance;
			if (createdSchema != null) {
				// A schema that extends its parent starts with empty body, Css and Less. Every new
				// design schema has IncludeDependenciesSource turned off.
				if (extendParent) {
					createdSchema.Body = string.Empty;
					createdSchema.Css = string.Empty;
					createdSchema.Less = string.Empty;
				}
				createdSchema.IncludeDependenciesSource = false;
			}
			// Session data is written even when the base returned no instance.
			SaveDesignedItemInSessionData(userConnection, createdSchema, item.UId);
			return item;
		}

		public ISchemaManagerItem<ClientUnitSchema> CreateDesignSchema(UserConnection userConnection, Guid packageUId,
			bool extendParent, ClientUnitSchemaType schemaType) {
			// Passes Guid.Empty as the parent. Session data is written again after the schema type
			// has been set.
			var item = CreateDesignSchema(userConnection, Guid.Empty, packageUId, extendParent);
			var createdSchema = item.Instance;
			if (createdSchema != null) {
				createdSchema.SchemaType = schemaType;
			}
			SaveDesignedDataToSession(userConnection, item, packageUId);
			return item;
		}

		#endregion
	}
}
