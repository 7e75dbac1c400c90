/*
 * Builds combined client-unit schema text for each culture and keeps client unit schemas in step
 * with per-schema .js files in a folder. Client units are read from SysSchema joined to
 * SysPackage, limited to one workspace and to ClientUnitSchemaManager, and each row maps to the
 * file "Package.Schema.js". The file's last-write time is compared with the row's
 * ClientContentModifiedOn to decide what is exported or committed back.
 * RegenerateIncludeDependencySources saves combined source for flagged schemas, then reloads the
 * dependency sources manager and regenerates the combined descriptors.
 */
namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.IO;
	using System.Linq;
	using System.Text;
	using Common;
	using global::Common.Logging;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Packages;

	/// <summary>
	/// All database and schema-manager work runs through the application's system user connection,
	/// and every query is limited to the workspace given at construction.
	/// </summary>
	public class ClientUnitUtilities : ICombinedSchemaGenerator
	{
		private static readonly ILog _log = LogManager.GetLogger(typeof(ClientUnitUtilities));
		private static readonly ILog _logBundle = LogManager.GetLogger("CreateBundle");

		/// <summary>
		/// UId of the schema that receives the combined descriptors; if no schema with this UId is
		/// found, RegenerateCombinedSchemaDescriptors does nothing.
		/// </summary>
		private static readonly Guid _rootSchemaDescriptorsUId = new Guid("7E9C1A2D-89C9-4DAB-9E0D-6E30612EA877");
		/// <summary>
		/// Each alias is both a column name and its result alias, so entity columns are read back
		/// under the same names. The Name alias is also used for SysPackage.Name, which is then
		/// exposed as PackageName.
		/// </summary>
		private const string SysSchemaIdColumAlias = "Id";
		private const string SysSchemaUIdColumAlias = "UId";
		private const string SysSchemaNameColumAlias = "Name";
		private const string SysSchemaClientContentModifiedOnColumAlias = "ClientContentModifiedOn";
		private const string SysSchemaIsLockedColumAlias = "IsLocked";
		private const string SysPackageNameColumnAlias = "PackageName";
		private readonly AppConnection _appConnection;
		private readonly Guid _workspaceId;

		/// <summary>
		/// Uses the connection's current workspace.
		/// </summary>
		public ClientUnitUtilities(AppConnection appConnection):this(appConnection, appConnection.Workspace.Id) { }

		public ClientUnitUtilities(AppConnection appConnection, Guid workspaceId) {
			_appConnection = appConnection;
			_workspaceId = workspaceId;
		}



		private UserConnection SystemUserConnection => _appConnection.SystemUserConnection;

		private string ClientUnitFilePath => _appConnection.ClientUnitFileContentPath;

		/// <summary>
		/// Appends one "Name:descriptor," line per item, so the text forms the body of an object
		/// literal. The last entry keeps its trailing comma.
		/// </summary>
		private static void AddDescriptors(IEnumerable<ISchemaManagerItem> clientUnitSchemaItems,
			CoreClientUnitSchemaDecorator decorator, StringBuilder sb) {
			foreach (ISchemaManagerItem clientUnitSchemaItem in clientUnitSchemaItems) {
				string schemaDescriptor= decorator.GetSchemaDescriptor(clientUnitSchemaItem);
				sb.AppendFormat("{0}:{1},", clientUnitSchemaItem.Name, schemaDescriptor);
				sb.AppendLine();
			}
		}

		/// <summary>
		/// Depth-first, pre-order walk: a schema is added before its dependencies are visited. The
		/// UId check stops both cycles and repeats. Example: A depends on B, and B depends on C and
		/// A; the result is A, B, C.
		/// </summary>
		private static void AddSchemaDependencies(UserConnection userConnection, ClientUnitSchema schema, ICollection<ClientUnitSchema> results) {
			if (results.Any(resultsSchema => resultsSchema.UId == schema.UId)) {
				return;
			}
			results.Add(schema);

			ClientUnitSchemaManager manager = userConnection.ClientUnitSchemaManager;

			// Diagnostics only: logs a stack trace when the connection's manager property and the
			// manager looked up by name are different instances. It does not affect the walk.
			if (_logBundle.IsDebugEnabled) {
				var manager2 = (ClientUnitSchemaManager)userConnection.GetSchemaManager("ClientUnitSchemaManager");
				if (!ReferenceEquals(manager, manager2)) {
					var sb = new StringBuilder();
					sb.AppendLine("ClientSchemaManager are not equal");
					sb.AppendLine("UserConnectionType = " + userConnection);
					sb.AppendLine("manager.AllItems = " + manager.AllItems.Count);
					sb.AppendLine("GetSchemaManager.AllItems = " + manager2.AllItems.Count);
					sb.AppendLine(Environment.StackTrace);
					_logBundle.Debug(sb);
				}
			}

			string schemaManagerName = manager.Name;
			// Dependencies owned by other schema managers are skipped, so only client-unit
			// dependencies are followed.
			foreach (ClientUnitSchemaDependency schemaDependency in schema.Dependencies) {
				if (schemaDependency.ManagerName != schemaManagerName) {
					continue;
				}
				// A dependency that cannot be found is skipped silently. A global setting decides
				// whether the instance cache is used.
				ClientUnitSchema subSchema = manager.FindInstanceByUId(schemaDependency.SchemaUId,
					GlobalAppSettings.UseClientUnitInstanceCacheForSchemaBundles);
				if (subSchema != null) {
					AddSchemaDependencies(userConnection, subSchema, results);
				}
			}
		}

		/// <summary>
		/// When schemaUIds is null or empty, no UId filter is added and every client unit of the
		/// workspace is returned.
		/// </summary>
		private Select CreateGetClientUnitsSelect(IEnumerable<Guid> schemaUIds = null) {
			Query result = new Select(SystemUserConnection)
				.Column("SysSchema", SysSchemaIdColumAlias).As(SysSchemaIdColumAlias)
				.Column("SysSchema", SysSchemaUIdColumAlias).As(SysSchemaUIdColumAlias)
				.Column("SysSchema", SysSchemaNameColumAlias).As(SysSchemaNameColumAlias)
				.Column("SysSchema", SysSchemaClientContentModifiedOnColumAlias).As(SysSchemaClientContentModifiedOnColumAlias)
				.Column("SysSchema", SysSchemaIsLockedColumAlias).As(SysSchemaIsLockedColumAlias)
				.Column("SysPackage", SysSchemaNameColumAlias).As(SysPackageNameColumnAlias)
				.From("SysSchema")
				.InnerJoin("SysPackage").On("SysPackage", SysSchemaIdColumAlias).IsEqual("SysSchema", "SysPackageId")
				.Where("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(_workspaceId))
				.And("SysSchema", "ManagerName").IsEqual(Column.Parameter("ClientUnitSchemaManager"));
			if (!CollectionUtilities.IsNullOrEmpty(schemaUIds)) {
				result.And("SysSchema", SysSchemaUIdColumAlias).In(Column.Parameters(schemaUIds));
			}
			return result as Select;
		}
		/// <summary>
		/// Same query, narrowed to rows with IsLocked = 1.
		/// </summary>
		private Select CreateGetLockedClientUnitsSelect() {
			Select result = CreateGetClientUnitsSelect();
			result.And("SysSchema", SysSchemaIsLockedColumAlias).IsEqual(Column.Const(1));
			return result;
		}

		/// <summary>
		/// Loads the rows into a SysSchema entity collection, so extra aliased columns such as
		/// PackageName are read from the entities by alias. The reader and the DB executor are
		/// disposed once loading is done.
		/// </summary>
		private EntityCollection GetClientUnits(Select select) {
			var systemEntitySchemaManager = (SystemEntitySchemaManager)SystemUserConnection.GetSchemaManager("SystemEntitySchemaManager");
			var result = new EntityCollection(SystemUserConnection, systemEntitySchemaManager.GetInstanceByName("SysSchema"));
			using (DBExecutor dbExecutor = SystemUserConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					result.Load(reader);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns null instead of throwing when the file does not exist.
		/// </summary>
		private string GetFileContent(string filePath) {
			if (!File.Exists(filePath)) {
				return null;
			}
			return File.ReadAllText(filePath);
		}

		/// <summary>
		/// Deletes every file in the folder whose full path is not in the list. The list holds
		/// BuildFilePath results, which are Path.Combine full paths like those returned by
		/// Directory.GetFiles, and they are compared as exact strings.
		/// </summary>
		private void SynchronizeClientUnitsWithDB(ICollection<string> clientUnitFilesNames) {
			string[] clientUnitDirFileNames = Directory.GetFiles(ClientUnitFilePath);
			foreach (string clientUnitFileName in clientUnitDirFileNames) {
				if (!clientUnitFilesNames.Contains(clientUnitFileName)) {
					FileUtilities.Delete(clientUnitFileName);
				}
			}
		}

		private void SetReadOnlyAttribute(string filePath, bool isReadOnly) {
			if (isReadOnly) {
				FileUtilities.SetReadOnlyAttribute(filePath);
			} else {
				FileUtilities.ResetReadOnlyAttribute(filePath);
			}
		}
		/// <summary>
		/// Example: package "Base" and schema "Page" give "Base.Page.js" inside ClientUnitFilePath.
		/// </summary>
		private string BuildFilePath(string schemaName, string packageName) {
			string fileName = packageName + "." + schemaName + ".js";
			string filePath = Path.Combine(ClientUnitFilePath, fileName);
			return filePath;
		}

		/// <summary>
		/// For schema "X" the output is the start marker line, the body, a CRLF with four tabs, the
		/// end marker, and a final newline.
		/// </summary>
		internal static void DecorateSchemaSourceForCombination(StringBuilder sb, string schemaName, string schemaBody) {
			sb.AppendFormat("// Autogenerated Code for schema {0} (Start){1}{2}\r\n\t\t\t\t// Autogenerated Code for schema {0} (End){1}",
				schemaName, Environment.NewLine, schemaBody);
		}

		/// <summary>
		/// Internal virtual, so a derived class in the assembly can supply a different provider.
		/// </summary>
		internal virtual ICombinedSourceSchemaProvider CreateCombinedSourceSchemaProvider() {
			return CombinedSourceSchemaProviderFactory.CreateInstance();
		}

		/// <summary>
		/// Falls back to a newly created provider when none is passed.
		/// </summary>
		internal virtual IIncludeDependencySourcesManager GetIncludeDependencySourcesManager(
				ICombinedSourceSchemaProvider provider) {
			return IncludeDependencySourcesManager.Instance(_appConnection.SystemUserConnection,
				provider ?? CreateCombinedSourceSchemaProvider());
		}


		/// <summary>
		/// Returns one entry per SysCulture id. Schema items are fetched once and reused for every
		/// culture, while the decorator is culture-specific. Each value is "{", the client-unit
		/// descriptor lines, then the entity descriptor lines, then "}".
		/// </summary>
		public static Dictionary<Guid, string> CombineSchemaDescriptors(UserConnection userConnection) {
			var result = new Dictionary<Guid, string>();
			Dictionary<Guid, string> sysCultures = SysCulture.GetSysCultures(userConnection);
			IEnumerable<ISchemaManagerItem<ClientUnitSchema>> clientUnitSchemaItems = userConnection.ClientUnitSchemaManager.GetItems();
			IEnumerable<ISchemaManagerItem<EntitySchema>> entitySchemaItems = userConnection.EntitySchemaManager.GetItems();
			foreach (KeyValuePair<Guid, string> kvp in sysCultures) {
				Guid cultureId = kvp.Key;
				string cultureName = kvp.Value;
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("{");
				var decorator = new CoreClientUnitSchemaDecorator(userConnection.AppConnection, cultureName);
				AddDescriptors(clientUnitSchemaItems, decorator, sb);
				AddDescriptors(entitySchemaItems, decorator, sb);
				sb.AppendLine("}");
				result.Add(cultureId, sb.ToString());
			}
			return result;
		}

		/// <summary>
		/// Concatenates the decorated source of the root schema and its client-unit dependencies,
		/// each wrapped in start and end markers, with one result per culture.
		/// </summary>
		public static Dictionary<Guid, string> CombineSchemaSources(UserConnection userConnection, ClientUnitSchema schema) {
			var result = new Dictionary<Guid, string>();
			var schemas = new List<ClientUnitSchema>();
			AddSchemaDependencies(userConnection, schema, schemas);
			// Reversing the pre-order list puts dependencies first and the root last: A, B, C
			// becomes C, B, A.
			schemas.Reverse();

			Dictionary<Guid, string> sysCultures = SysCulture.GetSysCultures(userConnection);
			foreach (KeyValuePair<Guid, string> kvp in sysCultures) {
				Guid cultureId = kvp.Key;
				string cultureName = kvp.Value;
				var sb = new StringBuilder();
				var decorator = new CoreClientUnitSchemaDecorator(userConnection.AppConnection, cultureName);
				foreach (ClientUnitSchema cSchema in schemas) {
					// DecorateSource runs for every schema, the root included, and its output is
					// used.
					string processedSchemaBody = decorator.DecorateSource(cSchema, schema);
					// The root schema and its dependencies all get decorated source.
					string actualSchemaBody = processedSchemaBody;
					DecorateSchemaSourceForCombination(sb, cSchema.Name, actualSchemaBody);
				}
				result.Add(cultureId, sb.ToString());
			}
			return result;
		}

		[Obsolete("7.10.1 | Method is not in use and will be removed in upcoming releases")]
		public string GetFileContent(string schemaName, string packageName) {
			string filePath = BuildFilePath(schemaName, packageName);
			return GetFileContent(filePath);
		}

		[Obsolete("7.10.1 | Method is not in use and will be removed in upcoming releases")]
		public void UpdateClientUnitsFromDB(IEnumerable<Guid> schemaUIds = null, bool isForceUpdate = false) {
			if (!Directory.Exists(ClientUnitFilePath)) {
				Directory.CreateDirectory(ClientUnitFilePath);
			}
			string updateClientUnitParametersMessage =
				new LocalizableString("Norlelia.Core",
					"ClientUnitUtilities.Message.ExportClientUnitSchemaToFile");
			string updateClientUnitMessage =
				new LocalizableString("Norlelia.Core",
					"ClientUnitUtilities.Message.UpdateClientUnitSchemaFile");
			string setReadOnlyModeMessage =
				new LocalizableString("Norlelia.Core",
					"ClientUnitUtilities.Message.SetFileReadOnlyAttribute");
			string clientUnitModifyTimeMessage =
				new LocalizableString("Norlelia.Core",
					"ClientUnitUtilities.Message.SkipFileUpdateByModifyTime");
			string clientUnitLockMessage =
				new LocalizableString("Norlelia.Core",
					"ClientUnitUtilities.Message.SkipFileUpdateByLock");
			_log.Debug(new LocalizableString("Norlelia.Core",
				"ClientUnitUtilities.Message.StartExportClientUnitSchemaToFile"));
			var clientUnitFilesNames = new Collection<string>();
			var clientUnitSchemaManager =
				(ClientUnitSchemaManager)SystemUserConnection.GetSchemaManager("ClientUnitSchemaManager");
			clientUnitSchemaManager.RefreshItems();
			EntityCollection clientUnitCollection = GetClientUnits(CreateGetClientUnitsSelect(schemaUIds));
			foreach (Entity clientUnit in clientUnitCollection) {
				var name = clientUnit.GetTypedColumnValue<string>(SysSchemaNameColumAlias);
				var packageName =
					clientUnit.GetTypedColumnValue<string>(SysPackageNameColumnAlias);
				var isLocked =
					clientUnit.GetTypedColumnValue<bool>(SysSchemaIsLockedColumAlias);
				DateTime clientContentModifiedOn =
					clientUnit.GetTypedColumnValue<DateTime>(SysSchemaClientContentModifiedOnColumAlias);
				// Converted to UTC so it matches GetLastWriteTimeUtc below and the write time set
				// after export.
				clientContentModifiedOn = clientContentModifiedOn.ToUniversalTime();
				string filePath = BuildFilePath(name, packageName);
				_log.DebugFormat(updateClientUnitParametersMessage, filePath);
				// The path is recorded before the skip checks, so skipped or unfound schemas keep
				// their files during the folder sync.
				clientUnitFilesNames.Add(filePath);
				// Only an existing file can be skipped; a missing file is always written.
				if (File.Exists(filePath)) {
					DateTime lastWriteTime = File.GetLastWriteTimeUtc(filePath);
					if (!isForceUpdate) {
						// Example: a file written at 10:05 UTC against a database stamp of 10:00
						// UTC is left as it is.
						if (lastWriteTime >= clientContentModifiedOn) {
							_log.WarnFormat(clientUnitModifyTimeMessage, filePath, lastWriteTime, clientContentModifiedOn);
							continue;
						}
						if (isLocked) {
							_log.WarnFormat(clientUnitLockMessage, filePath);
							continue;
						}
					}
				}
				var clientUnitUId =
					clientUnit.GetTypedColumnValue<Guid>(SysSchemaUIdColumAlias);
				var schemaItem = clientUnitSchemaManager.FindInstanceFromMetaData(clientUnitUId);
				if (schemaItem == null) {
					_log.DebugFormat(new LocalizableString("Norlelia.Core",
						"ClientUnitUtilities.Message.ClientUnitSchemaNotFound"), name, clientUnitUId);
					continue;
				}
				// Clears the read-only flag an earlier export may have set, so the write can
				// succeed.
				FileUtilities.ResetReadOnlyAttribute(filePath);
				File.WriteAllText(filePath, schemaItem.Body);
				// Stamping the file with the database time makes the next run see equal times and
				// skip it.
				File.SetLastWriteTimeUtc(filePath, clientContentModifiedOn);
				_log.DebugFormat(updateClientUnitMessage, filePath);
				// Unlocked files become read-only; locked files stay writable, because those are
				// the ones CommitClientUnitsToDB reads back.
				if (!isLocked) {
					_log.DebugFormat(setReadOnlyModeMessage, filePath);
					SetReadOnlyAttribute(filePath, true);
				}
			}
			// Stray files are deleted only on a full export. A partial export by UId would
			// otherwise delete every file outside the requested set.
			if (CollectionUtilities.IsNullOrEmpty(schemaUIds)) {
				SynchronizeClientUnitsWithDB(clientUnitFilesNames);
			}
			_log.Debug(new LocalizableString("Norlelia.Core",
				"ClientUnitUtilities.Message.EndExportClientUnitSchemaToFile"));
		}

		[Obsolete("7.10.1 | Method is not in use and will be removed in upcoming releases")]
		public void CommitClientUnitsToDB() {
			var clientUnitSchemaManager =
				(ClientUnitSchemaManager)SystemUserConnection.GetSchemaManager("ClientUnitSchemaManager");
			EntityCollection lockedClientModules = GetClientUnits(CreateGetLockedClientUnitsSelect());
			foreach (Entity lockedClientUnit in lockedClientModules) {
				var name = lockedClientUnit.GetTypedColumnValue<string>(SysSchemaNameColumAlias);
				var packageName =
					lockedClientUnit.GetTypedColumnValue<string>(SysPackageNameColumnAlias);
				string filePath = BuildFilePath(name, packageName);
				if (!File.Exists(filePath)) {
					continue;
				}
				DateTime lastWriteTime = File.GetLastWriteTime(filePath);
				DateTime clientContentModifiedOn =
					lockedClientUnit.GetTypedColumnValue<DateTime>(SysSchemaClientContentModifiedOnColumAlias);
				// Equal times mean the file has not changed since the last sync.
				if (lastWriteTime == clientContentModifiedOn) {
					continue;
				}
				string body = GetFileContent(filePath);
				Guid clientUnitUId =
					lockedClientUnit.GetTypedColumnValue<Guid>(SysSchemaUIdColumAlias);
				// DesignItem provides an editable instance. The new body is stored in session
				// data, then persisted by SaveSchema.
				ISchemaManagerItem schemaItem = clientUnitSchemaManager.DesignItem(SystemUserConnection, clientUnitUId);
				var schema = (ClientUnitSchema)schemaItem.Instance;
				if (schema.Body == body) {
					continue;
				}
				schema.Body = body;
				clientUnitSchemaManager.SaveDesignedItemInSessionData(schemaItem);
				clientUnitSchemaManager.SaveSchema(schemaItem.UId, true, SystemUserConnection, true, false);
				var schemaIds = new Collection<Guid> {lockedClientUnit.GetTypedColumnValue<Guid>(SysSchemaIdColumAlias)};
				SetSchemasClientContentModifiedOn(schemaIds, lastWriteTime);
			}
		}

		[Obsolete("7.10.1 | Method is not in use and will be removed in upcoming releases")]
		public bool GetIsClientModuleModified() {
			var clientUnitSchemaManager =
				(ClientUnitSchemaManager)SystemUserConnection.GetSchemaManager("ClientUnitSchemaManager");
			EntityCollection lockedClientModules = GetClientUnits(CreateGetLockedClientUnitsSelect());
			foreach (Entity lockedClientUnit in lockedClientModules) {
				var name = lockedClientUnit.GetTypedColumnValue<string>(SysSchemaNameColumAlias);
				var packageName =
					lockedClientUnit.GetTypedColumnValue<string>(SysPackageNameColumnAlias);
				string filePath = BuildFilePath(name, packageName);
				if (!File.Exists(filePath)) {
					continue;
				}
				DateTime lastWriteTime = File.GetLastWriteTime(filePath);
				DateTime clientContentModifiedOn =
					lockedClientUnit.GetTypedColumnValue<DateTime>(SysSchemaClientContentModifiedOnColumAlias);
				if (lastWriteTime == clientContentModifiedOn) {
					continue;
				}
				string body = GetFileContent(filePath);
				Guid clientUnitUId =
					lockedClientUnit.GetTypedColumnValue<Guid>(SysSchemaUIdColumAlias);
				ISchemaManagerItem schemaItem = clientUnitSchemaManager.DesignItem(SystemUserConnection, clientUnitUId);
				var schema = (ClientUnitSchema)schemaItem.Instance;
				if (schema.Body != body) {
					return true;
				}
			}
			return false;
		}

		[Obsolete("7.10.1 | Method is not in use and will be removed in upcoming releases")]
		public void SetSchemasClientContentModifiedOn(IEnumerable<Guid> schemaIds, DateTime value) {
			if (!schemaIds.Any()) {
				return;
			}
			var update = new Update(SystemUserConnection, "SysSchema")
				.Set(SysSchemaClientContentModifiedOnColumAlias, Column.Parameter(value, "DateTime"))
				.Where(SysSchemaIdColumAlias).In(Column.Parameters(schemaIds)) as Update;
			if (update != null) {
				update.Execute();
			}
		}

		[Obsolete("7.10.1 | Method is not in use and will be removed in upcoming releases")]
		public void SetReadOnlyAttribute(string schemaName, string packageName) {
			string filePath = BuildFilePath(schemaName, packageName);
			SetReadOnlyAttribute(filePath, true);
		}

		[Obsolete("7.10.1 | Method is not in use and will be removed in upcoming releases")]
		public void SetReadOnlyAttribute(IEnumerable<PackageElementInfo> packageElementsInfo) {
			foreach (PackageElementInfo packageElement in packageElementsInfo) {
				SetReadOnlyAttribute(packageElement.ElementName, packageElement.PackageName);
			}
		}

		[Obsolete("7.10.1 | Method is not in use and will be removed in upcoming releases")]
		public void ResetReadOnlyAttribute(string schemaName, string packageName) {
			string filePath = BuildFilePath(schemaName, packageName);
			SetReadOnlyAttribute(filePath, false);
		}

		[Obsolete("7.10.1 | Method is not in use and will be removed in upcoming releases")]
		public void ResetReadOnlyAttribute(IEnumerable<PackageElementInfo> packageElementsInfo) {
			foreach (PackageElementInfo packageElement in packageElementsInfo) {
				ResetReadOnlyAttribute(packageElement.ElementName, packageElement.PackageName);
			}
		}

		[Obsolete("7.10.1 | Method is not in use and will be removed in upcoming releases")]
		public void SetAllFilesReadOnlyAttribute() {
			string[] filesPath = Directory.GetFiles(ClientUnitFilePath);
			foreach (string filePath in filesPath) {
				if (!FileUtilities.IsReadOnly(filePath)) {
					FileUtilities.SetReadOnlyAttribute(filePath);
				}
			}
		}
		/// <summary>
		/// Saves combined source for every client unit flagged IncludeDependenciesSource. It then
		/// reloads the sources manager with the same provider and regenerates the combined
		/// descriptors.
		/// </summary>
		public void RegenerateIncludeDependencySources(bool needRefresh = false) {
			var select = CreateGetClientUnitsSelect();
			QueryColumnExpression paramExpr = Column.Parameter(true);
			select.And("SysSchema", "IncludeDependenciesSource").IsEqual(paramExpr);

			ICombinedSourceSchemaProvider combinedSourceSchemaProvider = CreateCombinedSourceSchemaProvider();
			ClientUnitSchemaManager manager = SystemUserConnection.ClientUnitSchemaManager;

			if (_logBundle.IsDebugEnabled) {
				_logBundle.Debug("RegenerateIncludeDependencySources started");
				var manager2 = (ClientUnitSchemaManager)SystemUserConnection.GetSchemaManager("ClientUnitSchemaManager");
				if (!ReferenceEquals(manager, manager2)) {
					var sb = new StringBuilder();
					sb.AppendLine("ClientSchemaManager are not equal");
					sb.AppendLine("needRefresh = " + needRefresh);
					sb.AppendLine("manager.AllItems = " + manager.AllItems.Count);
					sb.AppendLine("GetSchemaManager.AllItems = " + manager2.AllItems.Count);
					sb.AppendLine(Environment.StackTrace);
					_logBundle.Debug(sb);
				}
			}

			EntityCollection entities = GetClientUnits(select);
			foreach (Entity entity in entities) {
				// The refresh happens at most once, and only when at least one schema matched;
				// with no rows it never runs.
				if (needRefresh) {
					manager.RefreshItems();
					needRefresh = false;
				}
				var uid = entity.GetTypedColumnValue<Guid>(SysSchemaUIdColumAlias);
				var schema = manager.GetInstanceByUId(uid);
				// Copies the SysSchema row Id onto the instance before the combined source is
				// saved.
				schema.Id = entity.GetTypedColumnValue<Guid>(SysSchemaIdColumAlias);
				combinedSourceSchemaProvider.SaveCombinedSchemaSource(SystemUserConnection, schema);
			}

			IIncludeDependencySourcesManager sourcesManager =
				GetIncludeDependencySourcesManager(combinedSourceSchemaProvider);
			sourcesManager.ReloadData();
			RegenerateCombinedSchemaDescriptors();
		}
		/// <summary>
		/// Does nothing when the root descriptor schema is not found, because the lookup returns an
		/// empty id.
		/// </summary>
		public void RegenerateCombinedSchemaDescriptors() {
			Guid combinedSchemaId = WorkspaceUtilities.FindSchemaIdByUId(_rootSchemaDescriptorsUId, SystemUserConnection);
			if (combinedSchemaId.IsNotEmpty()) {
				ICombinedSourceSchemaProvider provider = CreateCombinedSourceSchemaProvider();
				provider.SaveCombinedSchemaDescriptors(SystemUserConnection, combinedSchemaId);
				GetIncludeDependencySourcesManager(provider).ReloadData();
			}
		}
	}
}
