/*
 * Reads and updates the package rows of a workspace (SysPackage) and the rows of their schemas,
 * SQL scripts, schema data and reference assemblies through the database query builders. Static
 * lookups use the workspace of the user connection passed in, keep only the first matching row,
 * and give Guid.Empty or null when no row matches. Instance methods write lock and change flags
 * under the system user connection, finding elements either by Id or by name inside a package
 * found by name. Other methods compose working copies with the database storage and write back the
 * checksums the storage holds.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	/// <summary>
	/// Records of the packages of a workspace and of their elements: lookups by identifier, lock and
	/// change flags, checksums.
	/// </summary>
	public partial class WorkspaceUtilities
	{

		#region Constants: Private

		/// <summary>
		/// These column names also serve as aliases in GetSchemasInfoSelect, so the loaded entities
		/// and TryLockSchemas read the same names.
		/// </summary>
		private const string ItemInfoIdAlias = "Id";
		private const string ItemInfoNameAlias = "Name";
		private const string SysWorkspaceIdParameterName = "SysWorkspaceId";
		private const string SysSchemaIdParameterName = "SysSchemaId";
		private const string SysPackageIdParameterName = "SysPackageId";
		/// <summary>
		/// Codes of user settings: the maintainer that decides whether a package is foreign, the
		/// custom package UId, and the current package Id.
		/// </summary>
		private const string MaintainerSettingsCode = "Maintainer";
		private const string CustomPackageSettingsCode = "CustomPackageUId";
		private const string CurrentPackageSettingsCode = "CurrentPackageId";

		#endregion

		#region Fields: Private

		private readonly AppConnection _appConnection;
		/// <summary>
		/// The workspace this instance was built for. Of the shown methods only
		/// UpdateSchemasChecksum uses it; the other lookups take the workspace of a connection.
		/// </summary>
		private readonly Guid _workspaceId;
		private IPackageStorageComposer _packageStorageComposer;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// The workspace id is not checked, so Guid.Empty is accepted.
		/// </summary>
		public WorkspaceUtilities(AppConnection appConnection, Guid workspaceId) {
			ValidateUtilities.CheckArgumentNull(appConnection, "appConnection");
			_appConnection = appConnection;
			_workspaceId = workspaceId;
		}

		/// <summary>
		/// Works in the workspace of the application connection.
		/// </summary>
		public WorkspaceUtilities(AppConnection appConnection)
			: this(appConnection, appConnection?.Workspace != null ? appConnection.WorkspaceId : Guid.Empty) {
		}

		#endregion

		#region Properties: Private

		/// <summary>
		/// Instance updates and lookups run as the system user, not as the caller's user.
		/// </summary>
		private UserConnection SystemUserConnection {
			get {
				return _appConnection.SystemUserConnection;
			}
		}

		/// <summary>
		/// Composes storages with the default descriptor comparer.
		/// </summary>
		private IPackageStorageComposer PackageStorageComposer {
			get {
				// Made once per instance with a new DescriptorComparer and reused by both compose
				// methods.
				return _packageStorageComposer ?? (_packageStorageComposer = new PackageStorageComposer(new DescriptorComparer()));
			}
		}

		private SysWorkspace Workspace {
			get {
				// Workspace of the system user connection, which need not be the one held in
				// _workspaceId.
				return SystemUserConnection.Workspace;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Maps a storage object type to its table; any type without a table throws
		/// UnsupportedTypeException.
		/// </summary>
		private static string GetElementSchemaName(PackageStorageObjectType type) {
			switch (type) {
				case PackageStorageObjectType.Package:
					return "SysPackage";
				case PackageStorageObjectType.Schema:
					return "SysSchema";
				case PackageStorageObjectType.Assembly:
					return "SysPackageReferenceAssembly";
				case PackageStorageObjectType.SqlScript:
					return "SysPackageSqlScript";
				case PackageStorageObjectType.Data:
					return "SysPackageSchemaData";
				default:
					throw new UnsupportedTypeException(type.ToString());
			}
		}

		/// <summary>
		/// Keeps the value from the first row the reader yields and ignores the rest. With no rows
		/// it returns the default: Guid.Empty for Guid and null for string. The queries here have
		/// no ORDER BY, so when several rows match, the database decides which one comes first.
		/// </summary>
		private static T ReadFirst<T>(UserConnection userConnection, Select select, string columnName) {
			T result = default(T);
			bool isRead = false;
			PackageDBStorageUtilities.ReadRows(userConnection, select, reader => {
				if (!isRead) {
					result = PackageDBStorageUtilities.GetValue<T>(reader, columnName);
					isRead = true;
				}
			});
			return result;
		}

		/// <summary>
		/// Generic lookup within the connection's workspace, joined through the element's
		/// SysPackageId. For example, GetSchemaUIdById passes SysSchema, UId and Id, and reads
		/// SysSchema.UId where SysSchema.Id equals the key.
		/// </summary>
		private static Guid GetColumnById(UserConnection userConnection, string schemaName, string columnName,
				string keyColumnName, Guid key) {
			var select = (Select)new Select(userConnection)
				.Column(schemaName, columnName).As("Value")
				.From(schemaName)
				.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual(schemaName, "SysPackageId")
				.Where(schemaName, keyColumnName).IsEqual(Column.Parameter(key))
				.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(userConnection.Workspace.Id));
			return ReadFirst<Guid>(userConnection, select, "Value");
		}

		/// <summary>
		/// Reads one Guid column of the package found by its Id, UId or Name in the connection's
		/// workspace; gives Guid.Empty when no package matches.
		/// </summary>
		private static Guid GetPackageColumnByKey(UserConnection userConnection, string columnName, string keyColumnName,
				object key) {
			var select = (Select)new Select(userConnection)
				.Column(columnName)
				.From("SysPackage")
				.Where(keyColumnName).IsEqual(Column.Parameter(key))
				.And("SysWorkspaceId").IsEqual(Column.Parameter(userConnection.Workspace.Id));
			return ReadFirst<Guid>(userConnection, select, columnName);
		}

		/// <summary>
		/// A package is foreign when its Maintainer differs from the user's Maintainer setting,
		/// compared exactly and case-sensitively. For example, maintainer X with setting Y is
		/// foreign, while X with setting X is not. When no package matches, the maintainer read is
		/// null and the result is false.
		/// </summary>
		private static bool GetIsPackageForeign(UserConnection userConnection, string keyColumnName, object key) {
			var select = (Select)new Select(userConnection)
				.Column("Maintainer")
				.From("SysPackage")
				.Where(keyColumnName).IsEqual(Column.Parameter(key))
				.And("SysWorkspaceId").IsEqual(Column.Parameter(userConnection.Workspace.Id));
			string maintainer = ReadFirst<string>(userConnection, select, "Maintainer");
			string currentMaintainer = userConnection.GetSettingsValue(MaintainerSettingsCode, string.Empty);
			return maintainer != null && maintainer != currentMaintainer;
		}

		/// <summary>
		/// Sets the flag by row Id in whichever table GetElementSchemaName chose.
		/// </summary>
		private void SetIsLockedStatus(string schemaName, Guid id, bool isLocked) {
			new Update(SystemUserConnection, schemaName)
				.Set("IsLocked", Column.Parameter(isLocked))
				.Where("Id").IsEqual(Column.Parameter(id))
				.Execute();
		}

		private void SetElementFlagByName(PackageElementInfo elementInfo, PackageStorageObjectType type, string flagName,
				bool value) {
			string schemaName = GetElementSchemaName(type);
			// The package is found by name in the system user's workspace, and the element is then
			// matched by name inside that package only. Elements with the same name in other
			// packages keep their flags.
			Guid packageId = GetPackageColumnByKey(SystemUserConnection, "Id", "Name", elementInfo.PackageName);
			new Update(SystemUserConnection, schemaName)
				.Set(flagName, Column.Parameter(value))
				.Where("Name").IsEqual(Column.Parameter(elementInfo.ElementName))
				.And("SysPackageId").IsEqual(Column.Parameter(packageId))
				.Execute();
		}

		/// <summary>
		/// The aliases give each row Id, Name, PackageName and PackageId, which are the names the
		/// entities below are read by.
		/// </summary>
		private Select GetSchemasInfoSelect(Guid workspaceId) {
			return (Select)new Select(SystemUserConnection)
				.Column("SysSchema", ItemInfoIdAlias).As(ItemInfoIdAlias)
				.Column("SysSchema", ItemInfoNameAlias).As(ItemInfoNameAlias)
				.Column("SysPackage", ItemInfoNameAlias).As("PackageName")
				.Column("SysPackage", ItemInfoIdAlias).As("PackageId")
				.From("SysSchema")
				.InnerJoin("SysPackage").On("SysPackage", ItemInfoIdAlias).IsEqual("SysSchema", SysPackageIdParameterName)
				.Where("SysPackage", SysWorkspaceIdParameterName).IsEqual(Column.Parameter(workspaceId));
		}

		private EntityCollection LoadItemsInfo(Select select) {
			var items = new EntityCollection(SystemUserConnection, "SysSchema");
			// The connection is opened for this read and disposed together with the reader before
			// the collection is returned.
			using (DBExecutor dbExecutor = SystemUserConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					items.Load(reader);
				}
			}
			return items;
		}

		private bool ValidateForeignPackageElements(UserConnection userConnection, EntityCollection items,
				out string message) {
			// Stops at the first foreign package and sets the message to name it; on success the
			// message stays empty.
			message = string.Empty;
			foreach (Entity item in items) {
				Guid packageId = item.GetTypedColumnValue<Guid>("PackageId");
				if (GetIsPackageForeignById(userConnection, packageId)) {
					message = string.Format(new LocalizableString("Norlelia.Core",
						"WorkspaceUtilities.Exception.PackageIsForeign"), item.GetTypedColumnValue<string>("PackageName"));
					return false;
				}
			}
			return true;
		}

		private bool TryLockSchemas(UserConnection userConnection, EntityCollection items, out string message,
				ILockerManager lockerManager) {
			List<PackageElementInfo> elementsInfo = items.Select(item => new PackageElementInfo(
				item.GetTypedColumnValue<string>(ItemInfoNameAlias), item.GetTypedColumnValue<string>("PackageName"),
				PackageStorageObjectType.Schema)).ToList();
			// The locker manager decides first. The IsLocked flags are written only when it grants
			// the locks, so a refusal leaves the database unchanged and returns the manager's
			// message.
			if (!lockerManager.TryLockSchemas(elementsInfo, out message)) {
				return false;
			}
			SetElementsIsLockedStatus(items.Select(item => item.GetTypedColumnValue<Guid>(ItemInfoIdAlias)), true,
				PackageStorageObjectType.Schema);
			return true;
		}

		private SysPackage GetPackageByElementUId(UserConnection userConnection, Guid elementUId,
				PackageStorageObjectType type) {
			// A package is looked up by its own UId; any other element is traced through the
			// SysPackageId of its table. Whenever FetchFromDB returns false, ItemNotFoundException
			// is thrown naming the element UId.
			Guid packageId = type == PackageStorageObjectType.Package
				? GetPackageColumnByKey(userConnection, "Id", "UId", elementUId)
				: GetColumnById(userConnection, GetElementSchemaName(type), "SysPackageId", "UId", elementUId);
			var package = new SysPackage(userConnection);
			if (!package.FetchFromDB(packageId)) {
				throw new ItemNotFoundException(elementUId.ToString());
			}
			return package;
		}

		private Uri GetPackageUri(Uri repositoryUri, string packageName, string packageVersion) {
			// A new generator is created through the factory on every call.
			return PackageUriGeneratorFactory.CreateInstance().GetPackageUri(repositoryUri, packageName, packageVersion);
		}

		private static IEnumerable<Descriptor> GetElements(Package package, PackageStorageObjectType type) {
			switch (type) {
				case PackageStorageObjectType.Schema:
					return package.Schemas;
				case PackageStorageObjectType.Assembly:
					return package.ReferenceAssemblies;
				case PackageStorageObjectType.SqlScript:
					return package.SqlScripts;
				case PackageStorageObjectType.Data:
					return package.PackageData;
				default:
					// Any other type, Package included, treats the package itself as its only
					// element.
					return new Descriptor[] { package };
			}
		}

		/// <summary>
		/// Changes only the in-memory descriptors; nothing is written to the database.
		/// </summary>
		private void SetElementsNotChangedState(Package package, IEnumerable<Guid> elementUIds,
				PackageStorageObjectType type) {
			foreach (Descriptor element in GetElements(package, type).Where(item => elementUIds.Contains(item.UId))) {
				element.State = PackageStorageObjectState.NotChanged;
			}
		}

		/// <summary>
		/// The same in-memory reset, applied to every package with the given install type.
		/// </summary>
		private void SetPackageNotChangedStateByInstallType(IEnumerable<Package> packages,
				SysPackageInstallType installType) {
			foreach (Package package in packages.Where(item => item.InstallType == installType)) {
				package.State = PackageStorageObjectState.NotChanged;
			}
		}

		private ICollection<PackageElementInfo> SpecifyRollbackPackageElements(PackageDBStorage storage,
				IEnumerable<Guid> elementUIds, PackageStorageObjectType type) {
			// UIds not found among the loaded packages are skipped. Each match yields an info with
			// the element name, its package's name and the type.
			return storage.Packages
				.SelectMany(package => GetElements(package, type).Where(item => elementUIds.Contains(item.UId))
					.Select(item => new PackageElementInfo(item.Name, package.Name, type)))
				.ToList();
		}

		private void SetElementsIsLockedStatus(ICollection<PackageElementInfo> elementsInfo, bool isLocked,
				PackageStorageObjectType type, bool setPackageStatus) {
			// With setPackageStatus, the owning package gets the same flag. The package is looked
			// up again for each element, so a package with several elements is updated several
			// times.
			foreach (PackageElementInfo elementInfo in elementsInfo) {
				SetElementFlagByName(elementInfo, type, "IsLocked", isLocked);
				if (setPackageStatus) {
					Guid packageId = GetPackageColumnByKey(SystemUserConnection, "Id", "Name", elementInfo.PackageName);
					SetPackageIsLockedStatus(packageId, isLocked);
				}
			}
		}

		private void ClearElementsIsChangedStatus(IEnumerable<PackageElementInfo> elementsInfo,
				PackageStorageObjectType type) {
			foreach (PackageElementInfo elementInfo in elementsInfo) {
				SetElementFlagByName(elementInfo, type, "IsChanged", false);
			}
		}

		private PackageStorageChangeCollection GetChangesByPackageNames(PackageStorageChangeCollection changes,
				IEnumerable<PackageElementInfo> elementsInfo) {
			// Keeps the changes whose item name is the package of some element; the set collapses
			// repeated package names. The change objects are shared with the input collection.
			var packageNames = new HashSet<string>(elementsInfo.Select(info => info.PackageName));
			var result = new PackageStorageChangeCollection();
			foreach (PackageStorageChange change in changes.Where(item => packageNames.Contains(item.ItemName))) {
				result.Add(change);
			}
			return result;
		}

		private ISourceControlManager CreateSourceControlManager(UserConnection userConnection) {
			return SourceControlUtilities.CreateSourceControlManager(userConnection);
		}

		/// <summary>
		/// Puts the packages of the working copies back into the workspace database.
		/// </summary>
		private void CleanUpDBWorkspace(UserConnection userConnection, ISourceControlAuthManager authManager,
				ISourceControlManager sourceControlManager, PackageDBStorage packageStorage,
				PackageSourceControlStorage sourceControlStorage) {
			// The working copies are loaded first and composed with the database storage. The
			// database storage is then saved with content taken from the source control storage's
			// provider.
			sourceControlStorage.Load();
			PackageStorageComposer.Compose(sourceControlStorage, packageStorage, false);
			packageStorage.Save(sourceControlStorage.GetPackageContentProvider());
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Element infos of a package: one for every name of every type given.
		/// </summary>
		internal static Collection<PackageElementInfo> BuildPackageElementInfoCollection(string packageName,
				Dictionary<PackageStorageObjectType, IEnumerable<string>> packageElementNames) {
			// For example, package P with Schema names A and B and SqlScript name C yields three
			// infos: A and B of type Schema and C of type SqlScript, all in package P.
			var result = new Collection<PackageElementInfo>();
			foreach (KeyValuePair<PackageStorageObjectType, IEnumerable<string>> elements in packageElementNames) {
				foreach (string elementName in elements.Value) {
					result.Add(new PackageElementInfo(elementName, packageName, elements.Key));
				}
			}
			return result;
		}

		/// <summary>
		/// Sets the lock flag of the elements named (each of its own type).
		/// </summary>
		internal void SetElementsIsLockedStatus(Collection<PackageElementInfo> elementsInfo, bool isLocked,
				bool setPackageStatus) {
			// Grouped by type because each type maps to its own table in the private overload.
			foreach (IGrouping<PackageStorageObjectType, PackageElementInfo> group in elementsInfo.GroupBy(info => info.Type)) {
				SetElementsIsLockedStatus(group.ToList(), isLocked, group.Key, setPackageStatus);
			}
		}

		internal void UpdateSchemasChecksums(UserConnection userConnection, Guid workspaceId,
				IEnumerable<SchemaDescriptor> schemas) {
			foreach (SchemaDescriptor schema in schemas) {
				// The schema is found by UId within the workspace passed in, and a null checksum
				// is written as an empty string.
				Guid schemaId = GetSchemaIdByUId(schema.UId, userConnection, workspaceId);
				new Update(userConnection, "SysSchema")
					.Set("Checksum", Column.Parameter(schema.Checksum ?? string.Empty))
					.Where("Id").IsEqual(Column.Parameter(schemaId))
					.Execute();
			}
		}

		internal string GetPackageNameById(Guid packageId) {
			// Looks up by Id alone, with no workspace condition; returns null when no row matches.
			var select = (Select)new Select(SystemUserConnection)
				.Column("Name").From("SysPackage").Where("Id").IsEqual(Column.Parameter(packageId));
			return ReadFirst<string>(SystemUserConnection, select, "Name");
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Id and UId are two identifiers of a package row; this method and the next convert one
		/// into the other within the connection's workspace.
		/// </summary>
		public static Guid GetPackageIdByUId(Guid packageUId, UserConnection userConnection) {
			return GetPackageColumnByKey(userConnection, "Id", "UId", packageUId);
		}

		public static Guid GetPackageUIdById(Guid packageId, UserConnection userConnection) {
			return GetPackageColumnByKey(userConnection, "UId", "Id", packageId);
		}

		public static string GetPackageNameByUId(UserConnection userConnection, Guid packageUId) {
			var select = (Select)new Select(userConnection)
				.Column("Name")
				.From("SysPackage")
				.Where("UId").IsEqual(Column.Parameter(packageUId))
				.And("SysWorkspaceId").IsEqual(Column.Parameter(userConnection.Workspace.Id));
			return ReadFirst<string>(userConnection, select, "Name");
		}

		/// <summary>
		/// The same lookup with the arguments in the other order.
		/// </summary>
		public static string GetPackageNameByUId(Guid packageUId, UserConnection userConnection) {
			return GetPackageNameByUId(userConnection, packageUId);
		}

		public static bool GetIsPackageForeignByUId(UserConnection userConnection, Guid packageUId) {
			return GetIsPackageForeign(userConnection, "UId", packageUId);
		}

		public static bool GetIsPackageForeignById(UserConnection userConnection, Guid packageId) {
			return GetIsPackageForeign(userConnection, "Id", packageId);
		}

		public static bool GetIsPackageForeignByName(UserConnection userConnection, string packageName) {
			return GetIsPackageForeign(userConnection, "Name", packageName);
		}

		/// <summary>
		/// UId of the package new items go to (setting "CustomPackageUId").
		/// </summary>
		public static Guid GetCustomPackageUId(UserConnection userConnection) {
			// Guid.Empty is the default passed to the settings read.
			return userConnection.GetSettingsValue(CustomPackageSettingsCode, Guid.Empty);
		}

		/// <summary>
		/// UId of the custom package; throws when the setting names none.
		/// </summary>
		public static Guid ForceGetCustomPackageUId(UserConnection userConnection) {
			Guid packageUId = GetCustomPackageUId(userConnection);
			if (packageUId.IsEmpty()) {
				throw new ItemNotFoundException(CustomPackageSettingsCode);
			}
			return packageUId;
		}

		/// <summary>
		/// UId of the package chosen as current (setting "CurrentPackageId"), else of the custom package.
		/// </summary>
		public static Guid ForceGetCurrentPackageUId(UserConnection userConnection) {
			// The setting holds a package Id, which is converted to a UId within the workspace. An
			// empty setting, or an Id with no package there, falls back to the custom package, and
			// that throws when its setting is empty too.
			Guid packageId = userConnection.GetSettingsValue(CurrentPackageSettingsCode, Guid.Empty);
			Guid packageUId = packageId.IsEmpty() ? Guid.Empty : GetPackageUIdById(packageId, userConnection);
			return packageUId.IsEmpty() ? ForceGetCustomPackageUId(userConnection) : packageUId;
		}

		/// <summary>
		/// Packages of the workspace that are not foreign, by UId with their names.
		/// </summary>
		public static Dictionary<Guid, string> GetAvailablePackages(UserConnection userConnection) {
			var result = new Dictionary<Guid, string>();
			string maintainer = userConnection.GetSettingsValue(MaintainerSettingsCode, string.Empty);
			// Returns only packages whose Maintainer equals the user's Maintainer setting, which
			// are exactly the existing packages that GetIsPackageForeign reports as not foreign.
			var select = (Select)new Select(userConnection)
				.Column("UId").Column("Name")
				.From("SysPackage")
				.Where("SysWorkspaceId").IsEqual(Column.Parameter(userConnection.Workspace.Id))
				.And("Maintainer").IsEqual(Column.Parameter(maintainer))
				.OrderByAsc("Name");
			PackageDBStorageUtilities.ReadRows(userConnection, select, reader => {
				result[PackageDBStorageUtilities.GetValue<Guid>(reader, "UId")] =
					PackageDBStorageUtilities.GetValue<string>(reader, "Name");
			});
			return result;
		}

		/// <summary>
		/// Positions of the packages of the workspace in dependency order (a package after the
		/// packages it depends on), by package UId.
		/// </summary>
		public static Dictionary<Guid, int> GetTopologyPackagePositions(UserConnection userConnection, Guid workspaceId) {
			var storage = new PackageDBStorage(userConnection.AppConnection, workspaceId);
			storage.LoadOptions.SetLoadOnlyPackagesOptions();
			storage.Load();
			var result = new Dictionary<Guid, int>();
			int position = 0;
			// Positions start at 0 and follow the order described above. For example, if A depends
			// on B, B gets 0 and A gets 1.
			foreach (Package package in storage.Packages.ToList().OrderByTopology().Reverse()) {
				result[package.UId] = position++;
			}
			return result;
		}

		public static Guid GetSchemaIdByUId(Guid schemaUId, UserConnection userConnection) {
			return GetSchemaIdByUId(schemaUId, userConnection, userConnection.Workspace.Id);
		}

		public static Guid GetSchemaIdByUId(Guid schemaUId, UserConnection userConnection, Guid workspaceId) {
			// The join limits the schema to packages of the workspace passed in, which need not be
			// the connection's.
			var select = (Select)new Select(userConnection)
				.Column("SysSchema", "Id").As("Id")
				.From("SysSchema")
				.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual("SysSchema", "SysPackageId")
				.Where("SysSchema", "UId").IsEqual(Column.Parameter(schemaUId))
				.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(workspaceId));
			return ReadFirst<Guid>(userConnection, select, "Id");
		}

		public static Guid FindSchemaIdByUId(Guid schemaUId, UserConnection userConnection) {
			// Same as GetSchemaIdByUId; gives Guid.Empty when the schema is absent.
			return GetSchemaIdByUId(schemaUId, userConnection);
		}

		public static Guid GetSchemaUIdById(Guid schemaId, UserConnection userConnection) {
			return GetColumnById(userConnection, "SysSchema", "UId", "Id", schemaId);
		}

		public static Guid GetSchemaDataIdByUId(Guid schemaDataUId, UserConnection userConnection) {
			return GetColumnById(userConnection, "SysPackageSchemaData", "Id", "UId", schemaDataUId);
		}

		public static Guid FindSchemaDataIdByUId(Guid schemaDataUId, UserConnection userConnection) {
			return GetSchemaDataIdByUId(schemaDataUId, userConnection);
		}

		public static Guid GetSchemaDataUIdById(Guid schemaDataId, UserConnection userConnection) {
			return GetColumnById(userConnection, "SysPackageSchemaData", "UId", "Id", schemaDataId);
		}

		public static Guid FindSchemaDataUIdByName(Guid packageId, string schemaDataName, UserConnection userConnection) {
			// Scoped by the package Id only, with no workspace condition.
			var select = (Select)new Select(userConnection)
				.Column("UId")
				.From("SysPackageSchemaData")
				.Where("SysPackageId").IsEqual(Column.Parameter(packageId))
				.And("Name").IsEqual(Column.Parameter(schemaDataName));
			return ReadFirst<Guid>(userConnection, select, "UId");
		}

		public static Guid FindSqlScriptIdByUId(Guid sqlScriptUId, UserConnection userConnection) {
			return GetColumnById(userConnection, "SysPackageSqlScript", "Id", "UId", sqlScriptUId);
		}

		/// <summary>
		/// Whether another schema of the package has the name given.
		/// </summary>
		public static bool SchemaNameExistsInPackageByUId(UserConnection userConnection, Guid schemaUId, string name,
				Guid packageUId) {
			// The schema's own UId is excluded, so keeping a schema's current name counts as free.
			// For example, with schemas X and Y in the package, renaming Y to X returns true,
			// while renaming X to X returns false.
			var select = (Select)new Select(userConnection)
				.Column(Func.Count(Column.Asterisk()))
				.From("SysSchema")
				.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual("SysSchema", "SysPackageId")
				.Where("SysSchema", "Name").IsEqual(Column.Parameter(name))
				.And("SysSchema", "UId").IsNotEqual(Column.Parameter(schemaUId))
				.And("SysPackage", "UId").IsEqual(Column.Parameter(packageUId))
				.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(userConnection.Workspace.Id));
			return select.ExecuteScalar<int>() > 0;
		}

		public void SetElementsIsLockedStatus(IEnumerable<Guid> elementIds, bool isLocked, PackageStorageObjectType type) {
			string schemaName = GetElementSchemaName(type);
			// One update statement per id.
			foreach (Guid elementId in elementIds) {
				SetIsLockedStatus(schemaName, elementId, isLocked);
			}
		}

		public void SetPackageIsLockedStatus(Guid packageId, bool isLocked) {
			SetIsLockedStatus("SysPackage", packageId, isLocked);
		}

		public void SetSchemaIsLockedStatus(Guid schemaId, bool isLocked) {
			SetIsLockedStatus("SysSchema", schemaId, isLocked);
		}

		public void SetAssemblyIsLockedStatus(Guid assemblyId, bool isLocked) {
			SetIsLockedStatus("SysPackageReferenceAssembly", assemblyId, isLocked);
		}

		public void SetSqlScriptIsLockedStatus(Guid sqlScriptId, bool isLocked) {
			SetIsLockedStatus("SysPackageSqlScript", sqlScriptId, isLocked);
		}

		public void SetSchemaDataIsLockedStatus(Guid schemaDataId, bool isLocked) {
			SetIsLockedStatus("SysPackageSchemaData", schemaDataId, isLocked);
		}

		/// <summary>
		/// Composes the packages of the working copy into the database storage; the changes are added
		/// to <paramref name="changes"/>.
		/// </summary>
		public void ComposeSourceControlPackages(PackageSvnStorage svnStorage, PackageDBStorage dbStorage,
				PackageStorageChangeCollection changes) {
			// Both storages are loaded before composing. The working copy storage's changes are
			// appended to changes, and its existing entries stay.
			svnStorage.Load();
			dbStorage.Load();
			PackageStorageComposer.Compose(dbStorage, svnStorage, false);
			foreach (PackageStorageChange change in svnStorage.GetPackageStorageChangeCollection()) {
				changes.Add(change);
			}
		}

		/// <summary>
		/// Clears the change flag of the package and of its elements.
		/// </summary>
		public void ClearIsChangedStatus(Guid packageId) {
			// The three element tables are cleared before the package row; reference assemblies
			// are not in this list, unlike in ClearIsLockedStatus.
			foreach (string schemaName in new[] { "SysSchema", "SysPackageSqlScript", "SysPackageSchemaData" }) {
				new Update(SystemUserConnection, schemaName)
					.Set("IsChanged", Column.Parameter(false))
					.Where("SysPackageId").IsEqual(Column.Parameter(packageId))
					.Execute();
			}
			new Update(SystemUserConnection, "SysPackage")
				.Set("IsChanged", Column.Parameter(false))
				.Where("Id").IsEqual(Column.Parameter(packageId))
				.Execute();
		}

		/// <summary>
		/// Clears the lock flag of the package and of its elements.
		/// </summary>
		public void ClearIsLockedStatus(Guid packageId) {
			// All four element tables are cleared first, then the package itself.
			foreach (string schemaName in new[] { "SysSchema", "SysPackageSqlScript", "SysPackageSchemaData",
					"SysPackageReferenceAssembly" }) {
				new Update(SystemUserConnection, schemaName)
					.Set("IsLocked", Column.Parameter(false))
					.Where("SysPackageId").IsEqual(Column.Parameter(packageId))
					.Execute();
			}
			SetPackageIsLockedStatus(packageId, false);
		}

		/// <summary>
		/// Writes the checksums of the changed schemas as the storage has them.
		/// </summary>
		public void UpdateSchemasChecksum(UserConnection userConnection, PackageStorageChangeCollection packageStorageChanges,
				PackageStorage storage) {
			// Collects schema UIds from all items of all changes; the set drops repeats, and only
			// schemas present in the storage are written.
			var changedSchemaUIds = new HashSet<Guid>(packageStorageChanges.SelectMany(change => change.Items)
				.Where(item => item.ItemType == PackageStorageObjectType.Schema).Select(item => item.UId));
			IEnumerable<SchemaDescriptor> schemas = storage.Packages.SelectMany(package => package.Schemas)
				.Where(schema => changedSchemaUIds.Contains(schema.UId));
			UpdateSchemasChecksums(userConnection, _workspaceId, schemas);
		}

		/// <summary>
		/// Writes the checksums of the changed resources of the packages as the storage has them.
		/// </summary>
		public void UpdateResourcesChecksum(UserConnection userConnection, PackageStorageChangeCollection packageStorageChanges,
				PackageStorage storage) {
			foreach (PackageStorageChange packageChange in packageStorageChanges) {
				Package package = storage.FindPackageByName(packageChange.ItemName);
				// Changes that name a package the storage lacks are skipped.
				if (package == null) {
					continue;
				}
				Guid packageId = GetPackageIdByUId(package.UId, userConnection);
				foreach (SchemaResourceDescriptor resource in package.SchemaResources) {
					// The culture is matched through a subquery on SysCulture by name, with a null
					// culture name compared as an empty string.
					var cultureSelect = (Select)new Select(userConnection)
						.Column("Id")
						.From("SysCulture")
						.Where("Name").IsEqual(Column.Parameter(resource.CultureName ?? string.Empty));
					// Only existing checksum rows for this package, schema and culture are
					// updated; no row is added when none matches.
					new Update(userConnection, "SysPackageResourceChecksum")
						.Set("Checksum", Column.Parameter(resource.Checksum ?? string.Empty))
						.Where("SysPackageId").IsEqual(Column.Parameter(packageId))
						.And("SysSchemaId").IsEqual(Column.Parameter(GetSchemaIdByUId(resource.BaseSchemaId, userConnection)))
						.And("SysCultureId").In(cultureSelect)
						.Execute();
				}
			}
		}

		#endregion

	}
}
