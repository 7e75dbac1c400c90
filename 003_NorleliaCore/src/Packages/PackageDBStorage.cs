/*
 * Loads the packages of one workspace and their schemas, assemblies, SQL scripts and data from the
 * database, and writes changes back. Loading reads rows in several passes and attaches each row to
 * a package through its record Id, so packages must be read first. Schema rows are read before
 * data rows so data can point at loaded schema descriptors. Two pieces of state link load and
 * save: a cache from schema UId to record Id, used to resolve parents and data schemas, and the
 * set of loaded package UIds, which decides whether the rows of a deleted package are removed.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.IO;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.DB;
	using Norlelia.Core.DesignMode;
	using Utilities = PackageDBStorageUtilities;

	#region Class: PackageDBStorage

	/// <summary>
	/// Package storage kept in the database of a workspace (SysPackage and the tables of its elements).
	/// </summary>
	/// <remarks>
	/// Saving writes the changed packages and their changed elements, rebuilds the links between them
	/// (dependencies, schema parents, data schemas, script dependencies) and the package hierarchy, and
	/// then, as <see cref="PackageInstallOptions"/> ask, runs the SQL scripts and installs the data of the
	/// packages through <see cref="InstallUtilities"/>.
	/// </remarks>
	public class PackageDBStorage : PackageStorage
	{

		#region Fields: Private

		/// <summary>
		/// Supplies the system user connection that every select, insert, update and delete in this
		/// class runs under.
		/// </summary>
		private readonly AppConnection _appConnection;
		/// <summary>
		/// Filled by CreateSchemaDescriptor while loading and by SaveSchema while saving.
		/// FindSchemaRecordIdByUId checks it before querying, so schemas written earlier in the
		/// same Save resolve without another select.
		/// </summary>
		private readonly Dictionary<Guid, Guid> _schemaUIdToIdMap = new Dictionary<Guid, Guid>();
		/// <summary>
		/// Set only by LoadInternal. A package deleted in memory has its rows removed only when its
		/// UId is here.
		/// </summary>
		private readonly HashSet<Guid> _loadedPackageUIds = new HashSet<Guid>();
		/// <summary>
		/// Null until the InstallUtilities getter creates it, unless the second constructor
		/// supplies one.
		/// </summary>
		private PackageInstallUtilities _installUtilities;
		/// <summary>
		/// Null means PackageInstallOptions.Default; the property getter caches that default on
		/// first read.
		/// </summary>
		private PackageInstallOptions _packageInstallOptions;

		#endregion

		#region Constructors: Public

		public PackageDBStorage(AppConnection appConnection, Guid workspaceId) {
			ValidateUtilities.CheckArgumentNull(appConnection, "appConnection");
			_appConnection = appConnection;
			// Workspace-level selects filter on this value, and saved package rows are stamped
			// with it.
			WorkspaceId = workspaceId;
		}

		public PackageDBStorage(AppConnection appConnection, Guid workspaceId, PackageInstallUtilities installUtilities,
				ISchemaContentSaver schemaContentSaver) : this(appConnection, workspaceId) {
			// A null here leaves the lazy creation in InstallUtilities in effect. Under the first
			// constructor SchemaContentSaver stays null.
			_installUtilities = installUtilities;
			SchemaContentSaver = schemaContentSaver;
		}

		#endregion

		#region Properties: Protected

		protected AppConnection AppConnection {
			get {
				return _appConnection;
			}
		}

		protected UserConnection UserConnection {
			get {
				// All database work uses the system user connection of the application connection
				// rather than a connection passed in.
				return _appConnection.SystemUserConnection;
			}
		}

		protected ISchemaContentSaver SchemaContentSaver { get; private set; }

		#endregion

		#region Properties: Internal

		/// <summary>
		/// Record identifiers of the schemas saved or loaded, by schema UId.
		/// </summary>
		internal IDictionary<Guid, Guid> SchemaUIdToIdMap {
			get {
				return _schemaUIdToIdMap;
			}
		}

		#endregion

		#region Properties: Public

		public Guid WorkspaceId { get; private set; }

		/// <summary>
		/// Runs the SQL scripts and installs the data of the saved packages.
		/// </summary>
		public PackageInstallUtilities InstallUtilities {
			get {
				// Created on first use with the system user connection and the workspace id, then
				// reused by every later Save.
				return _installUtilities ?? (_installUtilities = new PackageInstallUtilities(UserConnection, WorkspaceId));
			}
		}

		public PackageInstallOptions PackageInstallOptions {
			get {
				return _packageInstallOptions ?? (_packageInstallOptions = PackageInstallOptions.Default);
			}
			set {
				// Assigning null makes the next read fall back to the default options again and
				// cache them.
				_packageInstallOptions = value;
			}
		}

		#endregion

		#region Methods: Private

		private void ReadRows(Select select, Action<IDataReader> rowAction) {
			// ReadRows and Value forward to PackageDBStorageUtilities so the row callbacks below
			// stay short.
			Utilities.ReadRows(UserConnection, select, rowAction);
		}

		private static T Value<T>(IDataReader reader, string columnName) {
			return Utilities.GetValue<T>(reader, columnName);
		}

		/// <summary>
		/// Returns null for a null stream, which lets callers tell no content from empty content.
		/// The stream is disposed after copying. A seekable stream is rewound first, so a stream a
		/// provider has already read to its end still yields all its bytes; a non-seekable one is
		/// copied from its current position.
		/// </summary>
		private static byte[] ReadAll(Stream stream) {
			if (stream == null) {
				return null;
			}
			using (stream) {
				using (var memoryStream = new MemoryStream()) {
					if (stream.CanSeek) {
						stream.Position = 0;
					}
					stream.CopyTo(memoryStream);
					return memoryStream.ToArray();
				}
			}
		}

		private static QueryParameter BytesParameter(byte[] value) {
			// Null becomes a zero-length array, so columns written through this helper always get
			// a value. SaveSchemaContent checks for null before calling it, so that it writes no
			// row instead.
			return new QueryParameter(value ?? new byte[0]);
		}

		private Select CreatePackagesSelect() {
			// The aliases match the names LoadPackages reads from each row.
			return (Select)new Select(UserConnection)
				.Column("SysPackage", "Id").As("Id")
				.Column("SysPackage", "UId").As("UId")
				.Column("SysPackage", "Name").As("Name")
				.Column("SysPackage", "Maintainer").As("Maintainer")
				.Column("SysPackage", "Version").As("Version")
				.Column("SysPackage", "Description").As("Description")
				.Column("SysPackage", "InstallType").As("InstallType")
				.Column("SysPackage", "ModifiedOn").As("ModifiedOn")
				.Column("SysPackage", "SysRepositoryId").As("SysRepositoryId")
				.Column("SysPackage", "RepositoryRevisionNumber").As("RepositoryRevisionNumber")
				.Column("SysPackage", "Position").As("Position")
				.Column("SysPackage", "IsLocked").As("IsLocked")
				.From("SysPackage")
				.Where("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId));
		}

		private Package FindPackageById(Guid packageId) {
			// Linear search over the packages of the storage. Each load pass calls it per row, so
			// rows whose package is not in the storage are dropped.
			return Packages.FirstOrDefault(package => package.Id == packageId);
		}

		private void LoadSchemas() {
			Select select = CreateSchemasSelect();
			// Subclasses can narrow the schema rows here before they are read.
			AddLoadPackagesSchemasExtraFilters(select);
			// Parent UIds are collected while reading and resolved only after all rows are in,
			// because a parent may come in a later row or belong to another package.
			var parentInfos = new Dictionary<SchemaDescriptor, Guid>();
			ReadRows(select, reader => {
				Package package = FindPackageById(Value<Guid>(reader, "SysPackageId"));
				if (package == null) {
					return;
				}
				SchemaDescriptor schema = CreateSchemaDescriptor(reader);
				package.AddSchema(schema);
				Guid parentUId = Value<Guid>(reader, "ParentUId");
				if (parentUId.IsNotEmpty()) {
					parentInfos[schema] = parentUId;
				}
			});
			if (parentInfos.Count > 0) {
				SpecifyParentSchemas(Packages, parentInfos);
			}
		}

		private void LoadReferenceAssemblies() {
			var select = (Select)new Select(UserConnection)
				.Column("SysPackageReferenceAssembly", "UId").As("UId")
				.Column("SysPackageReferenceAssembly", "Name").As("Name")
				.Column("SysPackageReferenceAssembly", "ModifiedOn").As("ModifiedOn")
				.Column("SysPackageReferenceAssembly", "SysPackageId").As("SysPackageId")
				.From("SysPackageReferenceAssembly")
				.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual("SysPackageReferenceAssembly", "SysPackageId")
				.Where("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId));
			AddLoadPackagesAssembliesExtraFilters(select);
			ReadRows(select, reader => {
				Package package = FindPackageById(Value<Guid>(reader, "SysPackageId"));
				if (package != null) {
					package.AddReferenceAssembly(new AssemblyDescriptor(Value<Guid>(reader, "UId"), Value<string>(reader, "Name")) {
						ModifiedOnUtc = Value<DateTime>(reader, "ModifiedOn")
					});
				}
			});
		}

		private void LoadSqlScripts() {
			var select = (Select)new Select(UserConnection)
				.Column("SysPackageSqlScript", "Id").As("Id")
				.Column("SysPackageSqlScript", "UId").As("UId")
				.Column("SysPackageSqlScript", "Name").As("Name")
				.Column("SysPackageSqlScript", "InstallType").As("InstallType")
				.Column("SysPackageSqlScript", "DBEngineType").As("DBEngineType")
				.Column("SysPackageSqlScript", "ModifiedOn").As("ModifiedOn")
				.Column("SysPackageSqlScript", "SysPackageId").As("SysPackageId")
				.From("SysPackageSqlScript")
				.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual("SysPackageSqlScript", "SysPackageId")
				.Where("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId));
			// Keyed by record Id, because dependency rows refer to scripts by record Id rather
			// than by UId.
			var scriptsById = new Dictionary<Guid, SqlScriptDescriptor>();
			ReadRows(select, reader => {
				Package package = FindPackageById(Value<Guid>(reader, "SysPackageId"));
				if (package == null) {
					return;
				}
				var sqlScript = new SqlScriptDescriptor(Value<Guid>(reader, "UId"), Value<string>(reader, "Name")) {
					InstallType = Value<SysPackageSqlScriptInstallType>(reader, "InstallType"),
					DBEngineType = (DBEngineType)Value<int>(reader, "DBEngineType"),
					ModifiedOnUtc = Value<DateTime>(reader, "ModifiedOn")
				};
				package.AddSqlScript(sqlScript);
				scriptsById[Value<Guid>(reader, "Id")] = sqlScript;
			});
			// The whole dependency table is read without a workspace filter. The lookups in
			// scriptsById keep only pairs where both scripts were loaded above, so a link to a
			// script outside the workspace is ignored.
			var dependencySelect = new Select(UserConnection)
				.Column("SysSqlScriptDependency", "SysSqlScriptId").As("SysSqlScriptId")
				.Column("SysSqlScriptDependency", "DependOnSqlScriptId").As("DependOnSqlScriptId")
				.From("SysSqlScriptDependency");
			ReadRows(dependencySelect, reader => {
				SqlScriptDescriptor script, dependency;
				if (scriptsById.TryGetValue(Value<Guid>(reader, "SysSqlScriptId"), out script)
						&& scriptsById.TryGetValue(Value<Guid>(reader, "DependOnSqlScriptId"), out dependency)) {
					script.AddDependency(dependency);
				}
			});
		}

		private void LoadPackageData() {
			var select = (Select)new Select(UserConnection)
				.Column("SysPackageSchemaData", "Id").As("Id")
				.Column("SysPackageSchemaData", "UId").As("UId")
				.Column("SysPackageSchemaData", "Name").As("Name")
				.Column("SysPackageSchemaData", "InstallType").As("InstallType")
				.Column("SysPackageSchemaData", "ModifiedOn").As("ModifiedOn")
				.Column("SysPackageSchemaData", "SysPackageId").As("SysPackageId")
				.Column("SysSchema", "UId").As("SchemaUId")
				.Column("SysSchema", "Name").As("SchemaName")
				.From("SysPackageSchemaData")
				.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual("SysPackageSchemaData", "SysPackageId")
				.LeftOuterJoin("SysSchema").On("SysSchema", "Id").IsEqual("SysPackageSchemaData", "SysSchemaId")
				.Where("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId));
			AddLoadPackagesDataExtraFilters(select);
			// Keyed by record Id so the column rows read next can be attached to their data
			// descriptor.
			var dataById = new Dictionary<Guid, PackageSchemaDataDescriptor>();
			ReadRows(select, reader => {
				Package package = FindPackageById(Value<Guid>(reader, "SysPackageId"));
				if (package == null) {
					return;
				}
				var schemaData = new PackageSchemaDataDescriptor(Value<Guid>(reader, "UId"), Value<string>(reader, "Name")) {
					InstallType = Value<SysPackageSchemaDataInstallType>(reader, "InstallType"),
					ModifiedOnUtc = Value<DateTime>(reader, "ModifiedOn")
				};
				// The left join lets data not bound to a schema through; data whose SchemaUId is
				// empty gets no Schema.
				Guid schemaUId = Value<Guid>(reader, "SchemaUId");
				if (schemaUId.IsNotEmpty()) {
					// A schema already in the storage is reused; otherwise a descriptor carrying
					// only UId and name is attached. LoadInternal runs LoadSchemas before this
					// pass, so when both options are on, loaded schemas are found here.
					schemaData.Schema = FindSchemaByUId(schemaUId)
						?? new SchemaDescriptor(schemaUId, Value<string>(reader, "SchemaName"));
				}
				package.AddPackageSchemaData(schemaData);
				dataById[Value<Guid>(reader, "Id")] = schemaData;
			});
			// Read for the whole table and matched through dataById, like the script dependencies.
			var columnsSelect = new Select(UserConnection)
				.Column("SysPackageSchemaDataId").Column("PackageSchemaColumnUId").Column("ColumnName").Column("IsKey")
				.Column("IsForceUpdate")
				.From("SysPackageSchemaDataColumn");
			ReadRows(columnsSelect, reader => {
				PackageSchemaDataDescriptor schemaData;
				if (dataById.TryGetValue(Value<Guid>(reader, "SysPackageSchemaDataId"), out schemaData)) {
					schemaData.AddColumn(new PackageSchemaDataColumnDescriptor(Value<Guid>(reader, "PackageSchemaColumnUId"),
						Value<bool>(reader, "IsKey")) {
						ColumnName = Value<string>(reader, "ColumnName"),
						IsForceUpdate = Value<bool>(reader, "IsForceUpdate")
					});
				}
			});
		}

		private Guid FindRecordId(string schemaName, Guid uid, Guid packageId) {
			var select = (Select)new Select(UserConnection)
				.Column("Id")
				.From(schemaName)
				.Where("UId").IsEqual(Column.Parameter(uid))
				.And("SysPackageId").IsEqual(Column.Parameter(packageId));
			// Stays Guid.Empty when no row matches, and callers treat Empty as not found. If
			// several rows match, the last one read is returned.
			Guid id = Guid.Empty;
			ReadRows(select, reader => id = Value<Guid>(reader, "Id"));
			return id;
		}

		private Guid FindSchemaRecordIdByUId(Guid schemaUId) {
			Guid id;
			// The cache is tried first. On a miss, TryGetValue leaves id as Guid.Empty, which is
			// also the result when the select below finds no row.
			if (_schemaUIdToIdMap.TryGetValue(schemaUId, out id)) {
				return id;
			}
			// Searches every package of the workspace, so a parent or data schema in another
			// package is found. The result is not added to the cache.
			var select = (Select)new Select(UserConnection)
				.Column("SysSchema", "Id").As("Id")
				.From("SysSchema")
				.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual("SysSchema", "SysPackageId")
				.Where("SysSchema", "UId").IsEqual(Column.Parameter(schemaUId))
				.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId));
			ReadRows(select, reader => id = Value<Guid>(reader, "Id"));
			return id;
		}

		/// <summary>
		/// Inserts the row, or updates the one found by <paramref name="id"/>; returns the record id.
		/// </summary>
		private Guid SaveRecord(string schemaName, Guid id, IDictionary<string, QueryParameter> values) {
			// An empty id means insert, and a new Guid is made and returned. Otherwise every given
			// column is overwritten on the row with that id, and the id is returned unchanged even
			// if no row had it.
			if (id.IsEmpty()) {
				id = Guid.NewGuid();
				var insert = new Insert(UserConnection).Into(schemaName).Set("Id", Column.Parameter(id));
				foreach (KeyValuePair<string, QueryParameter> value in values) {
					insert.Set(value.Key, value.Value);
				}
				insert.Execute();
			} else {
				var update = new Update(UserConnection, schemaName);
				foreach (KeyValuePair<string, QueryParameter> value in values) {
					update.Set(value.Key, value.Value);
				}
				update.Where("Id").IsEqual(Column.Parameter(id));
				update.Execute();
			}
			return id;
		}

		private void DeleteRecords(string schemaName, string columnName, Guid value) {
			new Delete(UserConnection).From(schemaName).Where(columnName).IsEqual(Column.Parameter(value)).Execute();
		}

		private Guid SavePackageRecord(Package package) {
			// A package without a record Id is looked up by UId in this workspace. Saving a
			// package built outside this storage then updates its existing row instead of adding a
			// second one.
			Guid id = package.Id;
			if (id.IsEmpty()) {
				var select = (Select)new Select(UserConnection)
					.Column("Id")
					.From("SysPackage")
					.Where("UId").IsEqual(Column.Parameter(package.UId))
					.And("SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId));
				ReadRows(select, reader => id = Value<Guid>(reader, "Id"));
			}
			// ModifiedOn keeps the package's own time unless it is DateTime.MinValue, which is
			// taken as unset: a package left at MinValue gets the current UTC time. IsChanged is
			// written as false.
			id = SaveRecord("SysPackage", id, new Dictionary<string, QueryParameter> {
				{ "UId", new QueryParameter(package.UId) },
				{ "Name", new QueryParameter(package.Name) },
				{ "Maintainer", new QueryParameter(package.Maintainer ?? string.Empty) },
				{ "Version", new QueryParameter(package.PackageVersion ?? string.Empty) },
				{ "Description", new QueryParameter(package.Description ?? string.Empty) },
				{ "InstallType", new QueryParameter((int)package.InstallType) },
				{ "ModifiedOn", new QueryParameter(package.ModifiedOnUtc == DateTime.MinValue
					? DateTime.UtcNow : package.ModifiedOnUtc) },
				{ "SysWorkspaceId", new QueryParameter(WorkspaceId) },
				{ "SysRepositoryId", new QueryParameter(package.RepositoryId) },
				{ "RepositoryRevisionNumber", new QueryParameter(package.RepositoryRevisionNumber) },
				{ "Position", new QueryParameter(package.Position) },
				{ "IsChanged", new QueryParameter(false) },
				{ "IsLocked", new QueryParameter(package.IsLocked) }
			});
			package.Id = id;
			return id;
		}

		private void DeletePackageRecords(Package package) {
			// A package never written has no record Id and no rows, so nothing is deleted.
			Guid packageId = package.Id;
			if (packageId.IsEmpty()) {
				return;
			}
			// Schemas go first, each with its content and properties. The package-level tables
			// follow, with dependencies in both directions so no other package still points here.
			// The SysPackage row goes last.
			foreach (SchemaDescriptor schema in package.Schemas) {
				DeleteSchemaRecords(FindRecordId("SysSchema", schema.UId, packageId));
			}
			DeleteRecords("SysPackageSchemaData", "SysPackageId", packageId);
			DeleteRecords("SysPackageSqlScript", "SysPackageId", packageId);
			DeleteRecords("SysPackageReferenceAssembly", "SysPackageId", packageId);
			DeleteRecords("SysPackageDependency", "SysPackageId", packageId);
			DeleteRecords("SysPackageDependency", "DependOnPackageId", packageId);
			DeleteRecords("SysPackage", "Id", packageId);
		}

		/// <summary>
		/// Child rows are removed before the schema row. An empty id means the schema has no row.
		/// </summary>
		private void DeleteSchemaRecords(Guid schemaId) {
			if (schemaId.IsEmpty()) {
				return;
			}
			DeleteRecords("SysSchemaContent", "SysSchemaId", schemaId);
			DeleteRecords("SysSchemaProperty", "SysSchemaId", schemaId);
			DeleteRecords("SysSchema", "Id", schemaId);
		}

		private void SaveSchemaContent(Guid schemaId, SchemaContentType contentType, Stream content) {
			// The stream is read before the old row is deleted. That content type is always
			// cleared: a null stream leaves it with no row, while an empty stream stores a
			// zero-length one.
			byte[] bytes = ReadAll(content);
			new Delete(UserConnection).From("SysSchemaContent")
				.Where("SysSchemaId").IsEqual(Column.Parameter(schemaId))
				.And("ContentType").IsEqual(Column.Parameter((int)contentType))
				.Execute();
			if (bytes == null) {
				return;
			}
			new Insert(UserConnection).Into("SysSchemaContent")
				.Set("Id", Column.Parameter(Guid.NewGuid()))
				.Set("SysSchemaId", Column.Parameter(schemaId))
				.Set("ContentType", Column.Parameter((int)contentType))
				.Set("Content", BytesParameter(bytes))
				.Execute();
		}

		private void SaveSchema(Package package, SchemaDescriptor schema, IPackageContentProvider contentProvider) {
			// Looked up before the deleted check so the rows of a deleted schema can be found and
			// removed.
			Guid schemaId = FindRecordId("SysSchema", schema.UId, package.Id);
			if (schema.IsDeleted) {
				DeleteSchemaRecords(schemaId);
				return;
			}
			// OnSchemaSaving runs before any write. OnSchemaSaved runs only after content and
			// properties are written, so an exception in between skips it.
			OnSchemaSaving(package, schema);
			// ModifiedOn is kept unless it is unset (DateTime.MinValue), as for packages. MetaData
			// is read through the provider and stored as bytes, which are empty when the provider
			// gives no stream.
			schemaId = SaveRecord("SysSchema", schemaId, new Dictionary<string, QueryParameter> {
				{ "UId", new QueryParameter(schema.UId) },
				{ "Name", new QueryParameter(schema.Name) },
				{ "ManagerName", new QueryParameter(schema.ManagerName ?? string.Empty) },
				{ "Caption", new QueryParameter(schema.Caption ?? string.Empty) },
				{ "Description", new QueryParameter(schema.Description ?? string.Empty) },
				{ "ExtendParent", new QueryParameter(schema.ExtendParent) },
				{ "IncludeDependenciesSource", new QueryParameter(schema.IncludeDependenciesSource) },
				{ "SysPackageId", new QueryParameter(package.Id) },
				{ "MetaData", BytesParameter(ReadAll(contentProvider.GetSchemaMetaData(package, schema))) },
				{ "Checksum", new QueryParameter(schema.Checksum ?? string.Empty) },
				{ "ModifiedOn", new QueryParameter(schema.ModifiedOnUtc == DateTime.MinValue
					? DateTime.UtcNow : schema.ModifiedOnUtc) },
				{ "IsChanged", new QueryParameter(false) },
				{ "IsLocked", new QueryParameter(schema.IsLocked) }
			});
			// Recorded so SaveSchemasParent and LinkSchemasDataToSchemas, which run after all
			// packages are saved, resolve this schema from the cache.
			_schemaUIdToIdMap[schema.UId] = schemaId;
			SaveSchemaContent(schemaId, SchemaContentType.SourceCode, contentProvider.GetSchemaCs(package, schema));
			SaveSchemaContent(schemaId, SchemaContentType.Js, contentProvider.GetSchemaJs(package, schema));
			SaveSchemaContent(schemaId, SchemaContentType.Less, contentProvider.GetSchemaLess(package, schema));
			// Properties are replaced as a whole: old rows are removed, then one row per entry is
			// inserted. A null dictionary leaves the schema with none.
			DeleteRecords("SysSchemaProperty", "SysSchemaId", schemaId);
			IDictionary<string, string> properties = contentProvider.GetSchemaProperties(package, schema);
			if (properties != null) {
				foreach (KeyValuePair<string, string> property in properties) {
					new Insert(UserConnection).Into("SysSchemaProperty")
						.Set("Id", Column.Parameter(Guid.NewGuid()))
						.Set("SysSchemaId", Column.Parameter(schemaId))
						.Set("Name", Column.Parameter(property.Key))
						.Set("Value", Column.Parameter(property.Value ?? string.Empty))
						.Execute();
				}
			}
			OnSchemaSaved(package, schema);
		}

		private void SaveReferenceAssembly(Package package, AssemblyDescriptor assembly,
				IPackageContentProvider contentProvider) {
			// Looked up by UId within this package only. A deleted assembly with no row needs no
			// work.
			Guid id = FindRecordId("SysPackageReferenceAssembly", assembly.UId, package.Id);
			if (assembly.IsDeleted) {
				if (id.IsNotEmpty()) {
					DeleteRecords("SysPackageReferenceAssembly", "Id", id);
				}
				return;
			}
			// Unlike schemas, ModifiedOn is always the current UTC time.
			SaveRecord("SysPackageReferenceAssembly", id, new Dictionary<string, QueryParameter> {
				{ "UId", new QueryParameter(assembly.UId) },
				{ "Name", new QueryParameter(assembly.Name) },
				{ "SysPackageId", new QueryParameter(package.Id) },
				{ "Data", BytesParameter(ReadAll(contentProvider.GetReferenceAssembly(package, assembly))) },
				{ "ModifiedOn", new QueryParameter(DateTime.UtcNow) }
			});
			OnAssemblySaved(package, assembly);
		}

		private void SaveSqlScript(Package package, SqlScriptDescriptor sqlScript, IPackageContentProvider contentProvider) {
			Guid id = FindRecordId("SysPackageSqlScript", sqlScript.UId, package.Id);
			if (sqlScript.IsDeleted) {
				if (id.IsNotEmpty()) {
					// Dependency rows in both directions are removed before the script row, so no
					// other script keeps a link to a removed id.
					DeleteRecords("SysSqlScriptDependency", "SysSqlScriptId", id);
					DeleteRecords("SysSqlScriptDependency", "DependOnSqlScriptId", id);
					DeleteRecords("SysPackageSqlScript", "Id", id);
				}
				return;
			}
			// NeedInstall is written as true and IsChanged as false on every save, and ModifiedOn
			// is always the current UTC time.
			SaveRecord("SysPackageSqlScript", id, new Dictionary<string, QueryParameter> {
				{ "UId", new QueryParameter(sqlScript.UId) },
				{ "Name", new QueryParameter(sqlScript.Name) },
				{ "SysPackageId", new QueryParameter(package.Id) },
				{ "InstallType", new QueryParameter((int)sqlScript.InstallType) },
				{ "DBEngineType", new QueryParameter(Convert.ToInt32(sqlScript.DBEngineType)) },
				{ "Body", BytesParameter(ReadAll(contentProvider.GetSqlScript(package, sqlScript))) },
				{ "ModifiedOn", new QueryParameter(DateTime.UtcNow) },
				{ "NeedInstall", new QueryParameter(true) },
				{ "IsChanged", new QueryParameter(false) },
				{ "IsLocked", new QueryParameter(sqlScript.IsLocked) }
			});
			OnSqlScriptSaved(package, sqlScript);
		}

		private void SaveSchemaData(Package package, PackageSchemaDataDescriptor schemaData,
				IPackageContentProvider contentProvider) {
			// Deleting removes the column and localization rows before the data row itself.
			Guid id = FindRecordId("SysPackageSchemaData", schemaData.UId, package.Id);
			if (schemaData.IsDeleted) {
				if (id.IsNotEmpty()) {
					DeleteRecords("SysPackageSchemaDataColumn", "SysPackageSchemaDataId", id);
					DeleteRecords("SysPackageDataLcz", "SysPackageSchemaDataId", id);
					DeleteRecords("SysPackageSchemaData", "Id", id);
				}
				return;
			}
			// The record id is kept because the column and localization rows below are keyed by
			// it.
			id = SaveRecord("SysPackageSchemaData", id, new Dictionary<string, QueryParameter> {
				{ "UId", new QueryParameter(schemaData.UId) },
				{ "Name", new QueryParameter(schemaData.Name) },
				{ "SysPackageId", new QueryParameter(package.Id) },
				{ "InstallType", new QueryParameter((int)schemaData.InstallType) },
				{ "Data", BytesParameter(ReadAll(contentProvider.GetPackageSchemaData(package, schemaData))) },
				{ "FilterData", BytesParameter(ReadAll(contentProvider.GetPackageSchemaDataFilter(package, schemaData))) },
				{ "ModifiedOn", new QueryParameter(DateTime.UtcNow) },
				{ "NeedInstall", new QueryParameter(true) },
				{ "IsChanged", new QueryParameter(false) },
				{ "IsLocked", new QueryParameter(schemaData.IsLocked) }
			});
			// Columns are replaced as a whole, with one row per descriptor column.
			DeleteRecords("SysPackageSchemaDataColumn", "SysPackageSchemaDataId", id);
			foreach (PackageSchemaDataColumnDescriptor column in schemaData.Columns) {
				new Insert(UserConnection).Into("SysPackageSchemaDataColumn")
					.Set("Id", Column.Parameter(Guid.NewGuid()))
					.Set("SysPackageSchemaDataId", Column.Parameter(id))
					.Set("PackageSchemaColumnUId", Column.Parameter(column.ColumnUId))
					.Set("ColumnName", Column.Parameter(column.ColumnName ?? string.Empty))
					.Set("IsKey", Column.Parameter(column.IsKey))
					.Set("IsForceUpdate", Column.Parameter(column.IsForceUpdate))
					.Execute();
			}
			// Localization is replaced too. Each key is a culture name looked up in SysCulture,
			// and a culture with no row is skipped without error.
			DeleteRecords("SysPackageDataLcz", "SysPackageSchemaDataId", id);
			Dictionary<string, Stream> localization = contentProvider.GetPackageSchemaDataLocalization(package, schemaData);
			if (localization != null) {
				foreach (KeyValuePair<string, Stream> culture in localization) {
					var cultureSelect = (Select)new Select(UserConnection)
						.Column("Id").From("SysCulture").Where("Name").IsEqual(Column.Parameter(culture.Key));
					Guid cultureId = Guid.Empty;
					ReadRows(cultureSelect, reader => cultureId = Value<Guid>(reader, "Id"));
					if (cultureId.IsEmpty()) {
						continue;
					}
					new Insert(UserConnection).Into("SysPackageDataLcz")
						.Set("Id", Column.Parameter(Guid.NewGuid()))
						.Set("SysPackageSchemaDataId", Column.Parameter(id))
						.Set("SysCultureId", Column.Parameter(cultureId))
						.Set("Data", BytesParameter(ReadAll(culture.Value)))
						.Execute();
				}
			}
			OnSchemaDataSaved(package, schemaData);
		}

		/// <summary>
		/// A deleted package is removed from the database only when this storage read it; a package
		/// handed over in the deleted state (one missing from the packages composed in) stays as it is.
		/// </summary>
		private void SavePackage(Package package, IPackageContentProvider contentProvider) {
			if (package.IsDeleted) {
				if (_loadedPackageUIds.Contains(package.UId)) {
					DeletePackageRecords(package);
				}
				return;
			}
			// OnPackageSaving runs before the package row is written, and OnPackageSaved runs
			// after all items and resources.
			OnPackageSaving(package);
			// Must precede the items: it fills package.Id, which every item row uses as
			// SysPackageId.
			SavePackageRecord(package);
			// Each kind of item is copied with ToList before its loop, and each item runs under
			// SafeItemOperation. One failing item is recorded, and the others are still saved.
			foreach (SchemaDescriptor schema in package.Schemas.Where(item => item.IsChanged).ToList()) {
				SafeItemOperation(schema, () => SaveSchema(package, schema, contentProvider));
			}
			foreach (AssemblyDescriptor assembly in package.ReferenceAssemblies.Where(item => item.IsChanged).ToList()) {
				SafeItemOperation(assembly, () => SaveReferenceAssembly(package, assembly, contentProvider));
			}
			foreach (SqlScriptDescriptor sqlScript in package.SqlScripts.Where(item => item.IsChanged).ToList()) {
				SafeItemOperation(sqlScript, () => SaveSqlScript(package, sqlScript, contentProvider));
			}
			foreach (PackageSchemaDataDescriptor schemaData in package.PackageData.Where(item => item.IsChanged).ToList()) {
				SafeItemOperation(schemaData, () => SaveSchemaData(package, schemaData, contentProvider));
			}
			// Resources are not written here; a change in either resource list only raises
			// OnResourceSaved.
			if (package.SchemaResources.Any(resource => resource.IsChanged)
					|| package.CoreResources.Any(resource => resource.IsChanged)) {
				OnResourceSaved(package);
			}
			OnPackageSaved(package);
		}

		private IEnumerable<Package> GetSavedPackages() {
			// Covers packages that are changed, not deleted and hold a record Id. A package whose
			// row was never written is left out of every link step.
			return Packages.Where(package => package.IsChanged && !package.IsDeleted && package.Id.IsNotEmpty());
		}

		private void SavePackageDependencies(Package package) {
			// Outgoing links are removed first, then one row is inserted per dependency whose
			// record id can be resolved.
			DeleteRecords("SysPackageDependency", "SysPackageId", package.Id);
			foreach (Package dependency in package.DependsOn) {
				// The storage's own copy is preferred, then the dependency object itself. If both
				// lack an Id, the UId-to-Id map from Utilities.GetPackageUIdToIdMap for this
				// workspace is tried. A dependency still unresolved is skipped.
				Guid dependencyId = (FindPackageByUId(dependency.UId) ?? dependency).Id;
				if (dependencyId.IsEmpty()) {
					Utilities.GetPackageUIdToIdMap(UserConnection, WorkspaceId).TryGetValue(dependency.UId, out dependencyId);
				}
				if (dependencyId.IsEmpty()) {
					continue;
				}
				new Insert(UserConnection).Into("SysPackageDependency")
					.Set("Id", Column.Parameter(Guid.NewGuid()))
					.Set("SysPackageId", Column.Parameter(package.Id))
					.Set("DependOnPackageId", Column.Parameter(dependencyId))
					.Execute();
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Extension points for subclasses to narrow the schema, data and assembly selects; by
		/// default they add nothing.
		/// </summary>
		protected virtual void AddLoadPackagesSchemasExtraFilters(Select select) {
		}

		protected virtual void AddLoadPackagesDataExtraFilters(Select select) {
		}

		protected virtual void AddLoadPackagesAssembliesExtraFilters(Select select) {
		}

		/// <summary>
		/// Adds the packages read from the database to the storage.
		/// </summary>
		protected virtual void AddPackages(IEnumerable<Package> packages) {
			foreach (Package package in packages) {
				Add(package, true);
			}
		}

		/// <summary>
		/// Select of the schemas of the workspace with the UId of their parents.
		/// </summary>
		protected internal Select CreateSchemasSelect() {
			// The SysSchema self-join aliased Parent supplies ParentUId. Because it is a left
			// join, schemas with no parent are still returned.
			return (Select)new Select(UserConnection)
				.Column("SysSchema", "Id").As("Id")
				.Column("SysSchema", "UId").As("UId")
				.Column("SysSchema", "Name").As("Name")
				.Column("SysSchema", "ManagerName").As("ManagerName")
				.Column("SysSchema", "Caption").As("Caption")
				.Column("SysSchema", "Description").As("Description")
				.Column("SysSchema", "ExtendParent").As("ExtendParent")
				.Column("SysSchema", "IncludeDependenciesSource").As("IncludeDependenciesSource")
				.Column("SysSchema", "Checksum").As("Checksum")
				.Column("SysSchema", "ModifiedOn").As("ModifiedOn")
				.Column("SysSchema", "IsLocked").As("IsLocked")
				.Column("SysSchema", "SysPackageId").As("SysPackageId")
				.Column("Parent", "UId").As("ParentUId")
				.From("SysSchema")
				.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual("SysSchema", "SysPackageId")
				.LeftOuterJoin("SysSchema").As("Parent").On("Parent", "Id").IsEqual("SysSchema", "ParentId")
				.Where("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId));
		}

		/// <summary>
		/// Creates the descriptor of the schema of the current row of <see cref="CreateSchemasSelect"/>.
		/// </summary>
		protected internal SchemaDescriptor CreateSchemaDescriptor(IDataReader reader) {
			var schema = new SchemaDescriptor(Value<Guid>(reader, "UId"), Value<string>(reader, "Name")) {
				ManagerName = Value<string>(reader, "ManagerName"),
				Caption = Value<string>(reader, "Caption"),
				Description = Value<string>(reader, "Description"),
				ExtendParent = Value<bool>(reader, "ExtendParent"),
				IncludeDependenciesSource = Value<bool>(reader, "IncludeDependenciesSource"),
				Checksum = Value<string>(reader, "Checksum"),
				ModifiedOnUtc = Value<DateTime>(reader, "ModifiedOn"),
				IsLocked = Value<bool>(reader, "IsLocked"),
				SysPackageId = Value<Guid>(reader, "SysPackageId")
			};
			// Creating a descriptor also records its record Id in the cache, so any caller of this
			// method fills it.
			_schemaUIdToIdMap[schema.UId] = Value<Guid>(reader, "Id");
			return schema;
		}

		/// <summary>
		/// Writes the links of every saved package: its dependencies, the dependencies of its scripts,
		/// the parents of its schemas and the schemas of its data.
		/// </summary>
		protected virtual void SaveDependencies() {
			// The list is taken first so the link writes do not run over a live query of Packages.
			// Every link method runs after all packages are saved, so a link to a package or
			// schema saved later in the same Save is found.
			foreach (Package package in GetSavedPackages().ToList()) {
				SavePackageDependencies(package);
				SaveSqlScriptsDependencies(package);
				SaveSchemasParent(package);
				LinkSchemasDataToSchemas(package);
			}
		}

		/// <summary>
		/// Removes the links of the saved packages that <see cref="SaveDependencies"/> writes again.
		/// </summary>
		protected virtual void DeleteDependencies() {
			// Save calls this right before SaveDependencies, and each step works over the same
			// GetSavedPackages set.
			foreach (Package package in GetSavedPackages()) {
				DeleteRecords("SysPackageDependency", "SysPackageId", package.Id);
			}
			ClearPackagesSchemasParent();
			DeleteSqlScriptDependencies();
			ClearPackagesSchemasDataToSchemasLinks();
		}

		protected void SaveSqlScriptsDependencies(Package package) {
			// Deleted scripts are skipped. Each remaining script that has a row gets its outgoing
			// links replaced.
			foreach (SqlScriptDescriptor sqlScript in package.SqlScripts.Where(item => !item.IsDeleted)) {
				Guid scriptId = FindRecordId("SysPackageSqlScript", sqlScript.UId, package.Id);
				if (scriptId.IsEmpty()) {
					continue;
				}
				DeleteRecords("SysSqlScriptDependency", "SysSqlScriptId", scriptId);
				foreach (SqlScriptDescriptor dependency in sqlScript.DependsOnScripts) {
					Guid dependencyId = Guid.Empty;
					// A dependency is matched by UId in any package of the workspace, so a script
					// may depend on one in another package. A dependency with no row is skipped.
					var select = (Select)new Select(UserConnection)
						.Column("SysPackageSqlScript", "Id").As("Id")
						.From("SysPackageSqlScript")
						.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual("SysPackageSqlScript", "SysPackageId")
						.Where("SysPackageSqlScript", "UId").IsEqual(Column.Parameter(dependency.UId))
						.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId));
					ReadRows(select, reader => dependencyId = Value<Guid>(reader, "Id"));
					if (dependencyId.IsEmpty()) {
						continue;
					}
					new Insert(UserConnection).Into("SysSqlScriptDependency")
						.Set("Id", Column.Parameter(Guid.NewGuid()))
						.Set("SysSqlScriptId", Column.Parameter(scriptId))
						.Set("DependOnSqlScriptId", Column.Parameter(dependencyId))
						.Execute();
				}
			}
		}

		protected void SaveSchemasParent(Package package) {
			// Only schemas with a Parent are touched. During Save, ClearPackagesSchemasParent has
			// already reset all schemas of the package to Guid.Empty.
			foreach (SchemaDescriptor schema in package.Schemas.Where(item => !item.IsDeleted && item.Parent != null)) {
				Guid schemaId = FindRecordId("SysSchema", schema.UId, package.Id);
				// Resolved through the cache or across the workspace, since a parent may live in
				// another package.
				Guid parentId = FindSchemaRecordIdByUId(schema.Parent.UId);
				if (schemaId.IsEmpty() || parentId.IsEmpty()) {
					continue;
				}
				new Update(UserConnection, "SysSchema")
					.Set("ParentId", Column.Parameter(parentId))
					.Where("Id").IsEqual(Column.Parameter(schemaId))
					.Execute();
			}
		}

		protected void LinkSchemasDataToSchemas(Package package) {
			foreach (PackageSchemaDataDescriptor schemaData in package.PackageData.Where(item => !item.IsDeleted && item.Schema != null)) {
				// The schema may belong to any package of the workspace. A schema without a row
				// leaves the data unlinked.
				Guid schemaId = FindSchemaRecordIdByUId(schemaData.Schema.UId);
				if (schemaId.IsEmpty()) {
					continue;
				}
				new Update(UserConnection, "SysPackageSchemaData")
					.Set("SysSchemaId", Column.Parameter(schemaId))
					.Where("UId").IsEqual(Column.Parameter(schemaData.UId))
					.And("SysPackageId").IsEqual(Column.Parameter(package.Id))
					.Execute();
			}
		}

		protected void ClearPackagesSchemasParent() {
			foreach (Package package in GetSavedPackages()) {
				// Writes Guid.Empty, not null, into ParentId of every schema row of the package.
				new Update(UserConnection, "SysSchema")
					.Set("ParentId", Column.Parameter(Guid.Empty))
					.Where("SysPackageId").IsEqual(Column.Parameter(package.Id))
					.Execute();
			}
		}

		protected void DeleteSqlScriptDependencies() {
			foreach (Package package in GetSavedPackages()) {
				// All scripts are visited, deleted ones too. Only outgoing links (SysSqlScriptId)
				// are removed here.
				foreach (SqlScriptDescriptor sqlScript in package.SqlScripts) {
					Guid scriptId = FindRecordId("SysPackageSqlScript", sqlScript.UId, package.Id);
					if (scriptId.IsNotEmpty()) {
						DeleteRecords("SysSqlScriptDependency", "SysSqlScriptId", scriptId);
					}
				}
			}
		}

		protected void ClearPackagesSchemasDataToSchemasLinks() {
			foreach (Package package in GetSavedPackages()) {
				// As for parents, Guid.Empty is written first, and LinkSchemasDataToSchemas then
				// sets the links it can resolve.
				new Update(UserConnection, "SysPackageSchemaData")
					.Set("SysSchemaId", Column.Parameter(Guid.Empty))
					.Where("SysPackageId").IsEqual(Column.Parameter(package.Id))
					.Execute();
			}
		}

		protected virtual void DeletePackageHierarchy() {
			// Save runs this after the links are written and before UpdatePackageHierarchy.
			new PackageHierarchyManager(UserConnection, WorkspaceId).ClearPackageHierarchy();
		}

		protected virtual void UpdatePackageHierarchy(DBExecutor db) {
			// The hierarchy is rebuilt through the executor that Save opens with
			// EnsureDBConnection and disposes right after.
			new PackageHierarchyManager(UserConnection, WorkspaceId, db).UpdatePackageHierarchy();
		}

		protected override void LoadInternal() {
			// Both caches are cleared first so ids and UIds from an earlier load do not survive
			// into this one.
			_schemaUIdToIdMap.Clear();
			_loadedPackageUIds.Clear();
			AddPackages(LoadPackages());
			// Taken after AddPackages, so it holds the UIds of all packages in the storage at this
			// point.
			_loadedPackageUIds.UnionWith(Packages.Select(package => package.UId));
			// The passes run in this order because dependencies and every later pass find packages
			// by record Id. Schemas come before data so data can bind to loaded schema
			// descriptors.
			if (LoadOptions.LoadPackagesDependencies) {
				LoadPackagesDependencies(Packages);
			}
			if (LoadOptions.LoadSchemas) {
				LoadSchemas();
			}
			if (LoadOptions.LoadReferenceAssemblies) {
				LoadReferenceAssemblies();
			}
			if (LoadOptions.LoadSqlScripts) {
				LoadSqlScripts();
			}
			if (LoadOptions.LoadPackageData) {
				LoadPackageData();
			}
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Reads the dependencies among the packages given (by their record identifiers).
		/// </summary>
		internal void LoadPackagesDependencies(IEnumerable<Package> packages) {
			// Packages without a record Id are left out, and ToDictionary throws ArgumentException
			// if two packages share an Id. A dependency row is applied only when both ends are
			// among the given packages.
			Dictionary<Guid, Package> packagesById = packages.Where(package => package.Id.IsNotEmpty())
				.ToDictionary(package => package.Id);
			var select = (Select)new Select(UserConnection)
				.Column("SysPackageDependency", "SysPackageId").As("SysPackageId")
				.Column("SysPackageDependency", "DependOnPackageId").As("DependOnPackageId")
				.From("SysPackageDependency")
				.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual("SysPackageDependency", "SysPackageId")
				.Where("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId));
			ReadRows(select, reader => {
				Package package, dependency;
				if (packagesById.TryGetValue(Value<Guid>(reader, "SysPackageId"), out package)
						&& packagesById.TryGetValue(Value<Guid>(reader, "DependOnPackageId"), out dependency)) {
					package.AddDependency(dependency);
				}
			});
		}

		/// <summary>
		/// Reads the packages of the workspace.
		/// </summary>
		internal virtual IList<Package> LoadPackages() {
			var packages = new List<Package>();
			ReadRows(CreatePackagesSelect(), reader => {
				// Each row becomes a new Package carrying its record Id, which the later load
				// passes use to attach rows.
				var package = new Package(Value<Guid>(reader, "UId"), Value<string>(reader, "Name")) {
					Id = Value<Guid>(reader, "Id"),
					Maintainer = Value<string>(reader, "Maintainer"),
					PackageVersion = Value<string>(reader, "Version"),
					Description = Value<string>(reader, "Description"),
					InstallType = Value<SysPackageInstallType>(reader, "InstallType"),
					ModifiedOnUtc = Value<DateTime>(reader, "ModifiedOn"),
					RepositoryId = Value<Guid>(reader, "SysRepositoryId"),
					RepositoryRevisionNumber = Value<int>(reader, "RepositoryRevisionNumber"),
					Position = Value<int>(reader, "Position"),
					IsLocked = Value<bool>(reader, "IsLocked")
				};
				packages.Add(package);
			});
			return packages;
		}

		/// <summary>
		/// Binds the schemas given to their parents (value: UId of the parent) among the packages.
		/// </summary>
		internal virtual void SpecifyParentSchemas(IEnumerable<Package> source,
				IDictionary<SchemaDescriptor, Guid> childSchemaInfos) {
			// Schemas are indexed by UId. When UIds repeat across packages, the first in source
			// order wins, and GroupBy keeps ToDictionary from throwing. A parent UId that is not
			// found leaves the child's Parent unchanged.
			Dictionary<Guid, SchemaDescriptor> schemas = source.SelectMany(package => package.Schemas)
				.GroupBy(schema => schema.UId).ToDictionary(group => group.Key, group => group.First());
			foreach (KeyValuePair<SchemaDescriptor, Guid> childSchemaInfo in childSchemaInfos) {
				SchemaDescriptor parent;
				if (schemas.TryGetValue(childSchemaInfo.Value, out parent)) {
					childSchemaInfo.Key.Parent = parent;
				}
			}
		}

		#endregion

		#region Methods: Public

		public override IPackageContentProvider GetPackageContentProvider() {
			// Returns a new PackageContentDBProvider for this workspace on each call.
			return new PackageContentDBProvider(_appConnection, WorkspaceId);
		}

		/// <summary>
		/// Writes the changed packages into the database, then updates the tables of their entity
		/// schemas, runs their SQL scripts and installs their data as <see cref="PackageInstallOptions"/>
		/// ask. False when any item failed.
		/// </summary>
		public override bool Save(IPackageContentProvider packageContentProvider) {
			ValidateUtilities.CheckArgumentNull(packageContentProvider, "packageContentProvider");
			LogSaveStart();
			// Taken before saving so the later steps see the same packages, including those
			// deleted in this run.
			List<Package> changedPackages = Packages.Where(package => package.IsChanged).ToList();
			foreach (Package package in changedPackages) {
				// Each package is guarded on its own, so a failure is recorded in ItemErrors and
				// the next package is still saved.
				SafeItemOperation(package, () => SavePackage(package, packageContentProvider));
			}
			// The link and hierarchy step is guarded as one operation: a failure there is recorded
			// and makes Save return false, but the install steps below still run. Links are
			// deleted before they are rewritten, and the hierarchy is cleared before it is
			// rebuilt.
			SafeItemOperation(new Package(), () => {
				DeleteDependencies();
				SaveDependencies();
				DeletePackageHierarchy();
				using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection()) {
					UpdatePackageHierarchy(dbExecutor);
				}
			});
			// Deleted packages are left out of the schema refresh check and every install step.
			List<Package> installedPackages = changedPackages.Where(package => !package.IsDeleted).ToList();
			PackageInstallOptions options = PackageInstallOptions;
			if (installedPackages.Any(package => package.Schemas.Any(schema => schema.IsChanged))) {
				// The install steps read the entity schemas just saved.
				UserConnection.EntitySchemaManager.RefreshItems();
			}
			// Install steps run in this order: database structure for entity schemas, then SQL
			// scripts, then package data. Each runs only when its option is set.
			if (options.UpdateDBStructure) {
				InstallUtilities.InstallSchemaDBStructure(installedPackages);
			}
			if (options.InstallSqlScripts) {
				InstallUtilities.InstallSqlScripts(installedPackages, packageContentProvider);
			}
			if (options.InstallPackageData) {
				InstallUtilities.InstallPackageData(installedPackages, packageContentProvider, options);
			}
			LogInfoOperationEnd();
			// True only when ItemErrors holds no entry.
			return !ItemErrors.Any();
		}

		#endregion

	}

	#endregion
}
