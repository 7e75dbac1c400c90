/*
 * Serves a schema designer by answering queries about schemas, packages, data value types and
 * column paths, and by locking, saving and compiling schema-related elements. The user connection
 * comes from the constructor or, failing that, from the HTTP session, and is cached on first use.
 * The application connection and the package element helper are derived from it and cached the
 * same way. Lookups go through the connection's schema managers, EntitySchemaQuery or raw Select
 * queries, and locking or saving gathers names and identifiers before handing them to
 * PackageElementUtilities, DbStructureInstaller or ClientUnitUtilities. Column path methods
 * convert between caption paths, UId meta paths and name paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.Data;
using System.Linq;
using System.Text;
using Norlelia.Core;
using Norlelia.Core.Compilation;
using Norlelia.Core.Configuration;
using Norlelia.Core.DB;
using Norlelia.Core.Entities;
using Norlelia.Common;
using Norlelia.Core.Packages;
using Norlelia.Nui.ServiceModel.DataContract;
using Norlelia.Nui.ServiceModel.Extensions;
using Norlelia.Web.Http.Abstractions;
using ClientUnitSchema = Norlelia.Core.ClientUnitSchema;
using DataValueType = Norlelia.Core.DataValueType;
using EntitySchema = Norlelia.Core.Entities.EntitySchema;
using EntitySchemaColumn = Norlelia.Core.Entities.EntitySchemaColumn;

namespace Norlelia.Nui.ServiceModel.WebService
{
    /// <summary>
    /// Instance state is limited to three lazily filled fields, so once the connection is resolved
    /// every later call on the same instance runs under that connection.
    /// </summary>
    public class SchemaDesignerUtilities
    {

        #region Constructors: Public

        /// <summary>
        /// Leaves _userConnection null, so the first read of UserConnection falls back to the
        /// session entry "UserConnection".
        /// </summary>
        public SchemaDesignerUtilities()
        {
        }

        /// <summary>
        /// With a connection supplied here, the session is never consulted.
        /// </summary>
        public SchemaDesignerUtilities(UserConnection userConnection)
        {
            _userConnection = userConnection;
        }

        #endregion

        #region Properties: Protected

        private UserConnection _userConnection;

        protected UserConnection UserConnection
        {
            get
            {
                // The first non-null value read is cached, and later calls return it even if the
                // session entry changes. A null session entry is not cached and is read again next
                // time. A session value of another type makes the cast throw InvalidCastException.
                return _userConnection ??
                       (_userConnection = (UserConnection)HttpContext.Current.Session["UserConnection"]);
            }
        }

        private AppConnection _appConnection;
        protected AppConnection AppConnection
        {
            get
            {
                // Derived once from the resolved user connection and then reused.
                return _appConnection ?? (_appConnection = UserConnection.AppConnection);
            }
        }

        private PackageElementUtilities _packageElementUtilities;

        /// <summary>
        /// Virtual so a subclass can supply its own helper; the default one is built on first
        /// access on the resolved connection.
        /// </summary>
        protected virtual PackageElementUtilities PackageElementUtilities
        {
            get
            {
                return
                    _packageElementUtilities ??
                    (_packageElementUtilities = new PackageElementUtilities(UserConnection));
            }
        }
        #endregion

        #region Methods: Private

        /// <summary>
        /// Scans every type in the named group once. The type whose name equals typeName supplies
        /// DataValueType and Caption. Each type whose name is in subTypeNames becomes a subtype
        /// carrying its DB size and precision, in the order the manager returns them. If no name
        /// matches typeName, DataValueType and Caption keep their defaults. A name that is both
        /// typeName and listed in subTypeNames fills both.
        /// </summary>
        private DataValueTypeInfo InitDataValueTypeGroupInfo(string groupName, string typeName, string[] subTypeNames)
        {
            var dataValueType = new DataValueTypeInfo();
            dataValueType.DataValueSubTypeInfo = new List<DataValueSubTypeInfo>();
            var dataValueTypeInfoManager = UserConnection.DataValueTypeManager;
            var dataValueTypes = dataValueTypeInfoManager.GetDataValueTypesByGroupName(groupName);
            foreach (DataValueType dataValueTypeInfo in dataValueTypes)
            {
                string dataValueTypeName = dataValueTypeInfo.Name;
                if (dataValueTypeName == typeName)
                {
                    dataValueType.DataValueType = dataValueTypeName.GetDataValueType();
                    dataValueType.Caption = dataValueTypeInfo.Caption;
                }
                if (Array.IndexOf(subTypeNames, dataValueTypeName) > -1)
                {
                    var subTypeInfo = new DataValueSubTypeInfo();
                    subTypeInfo.Caption = dataValueTypeInfo.Caption;
                    // Every name listed in subTypeNames must be a DBDataValueType, otherwise this
                    // cast throws InvalidCastException.
                    var subType = (DBDataValueType)dataValueTypeInfo;
                    subTypeInfo.Size = subType.DBSize;
                    subTypeInfo.Precision = subType.DBPrecision;
                    dataValueType.DataValueSubTypeInfo.Add(subTypeInfo);
                }
            }
            return dataValueType;
        }

        /// <summary>
        /// Returns the first column whose caption equals the given text exactly (ordinal,
        /// case-sensitive), or null when none matches. With duplicate captions the first column in
        /// Columns wins.
        /// </summary>
        protected virtual EntitySchemaColumn FindEntityColumnByCaption(string caption, EntitySchema entitySchema)
        {
            return entitySchema.Columns.Find(column => caption == column.Caption.Value);
        }
        #endregion

        #region Methods: Public

        /// <summary>
        /// Returns one (schema UId, package UId) pair per schema in the hierarchy, in the order the
        /// manager yields them. An unknown schema name gives an empty list, not an exception.
        /// </summary>
        public List<KeyValuePair<Guid, Guid>> GetSchemaHierarchy(string schemaName)
        {
            var result = new List<KeyValuePair<Guid, Guid>>();
            var clientUnitSchemaManager = UserConnection.ClientUnitSchemaManager;
            var schemaManagerItem = clientUnitSchemaManager.FindItemByName(schemaName);
            if (schemaManagerItem != null)
            {
                IEnumerable<Guid> schemaHierarchy = clientUnitSchemaManager.GetSchemaHierarchy(schemaManagerItem.UId);
                foreach (var item in schemaHierarchy)
                {
                    // Each hierarchy UId must resolve to an item here; a null result makes the
                    // PackageUId read throw NullReferenceException.
                    var itemSchemaManagerItem = clientUnitSchemaManager.FindItemByRealUId(item);
                    result.Add(new KeyValuePair<Guid, Guid>(item, itemSchemaManagerItem.PackageUId));
                }
            }
            return result;
        }

        /// <summary>
        /// Maps package UId to package name for every SysPackage row. If several rows share a UId,
        /// the first one read keeps its name and the rest are skipped, so Add never throws on
        /// duplicates.
        /// </summary>
        public Dictionary<Guid, string> GetPackagesInfo()
        {
            var res = new Dictionary<Guid, string>();
            var esqPackages = new EntitySchemaQuery(UserConnection.EntitySchemaManager, "SysPackage") {IsDistinct = true};
            esqPackages.AddColumn("UId");
            esqPackages.AddColumn("Name");
            foreach (Entity package in esqPackages.GetEntityCollection(UserConnection))
            {
                var uId = package.GetTypedColumnValue<Guid>("UId");
                if (!res.ContainsKey(uId))
                {
                    var name = package.GetTypedColumnValue<string>("Name");
                    res.Add(uId, name);
                }
            }
            return res;
        }

        /// <summary>
        /// Resolves each schema UId to its package and element name, then asks
        /// PackageElementUtilities to lock them all. Null or empty input returns false with an
        /// empty message and an empty dictionary, and nothing is locked.
        /// </summary>
        public bool LockPackageElements(IEnumerable<Guid> schemaUIds, out Dictionary<string, string> messages, out string message)
        {
            message = string.Empty;
            messages = new Dictionary<string, string>();
            if (schemaUIds.IsNullOrEmpty())
            {
                return false;
            }
            var packageElementsInfo = new Collection<PackageElementInfo>();
            var packagesInfo = GetPackagesInfo();
            var esqEntitySchemaManager = UserConnection.EntitySchemaManager;
            var clientUnitSchemaManager = UserConnection.ClientUnitSchemaManager;
            foreach (var schemaUId in schemaUIds)
            {
                Guid packageUId;
                string packageElementName;
                // Entity schema metadata is checked first. A UId not found there is looked up as a
                // client unit schema, and that lookup's Instance is read without a null check.
                var esqMetaItem = esqEntitySchemaManager.GetItemFromMetaData(schemaUId, UserConnection);
                if (esqMetaItem != null)
                {
                    EntitySchema esqInstance = esqMetaItem.Instance;
                    packageUId = esqInstance.PackageUId;
                    packageElementName = esqInstance.Name;
                }
                else
                {
                    ClientUnitSchema clientModuleSchema = clientUnitSchemaManager.GetItemFromMetaData(schemaUId, UserConnection).Instance;
                    packageUId = clientModuleSchema.PackageUId;
                    packageElementName = clientModuleSchema.Name;
                }
                string packageName;
                // If the package UId is not in SysPackage, packageName stays null and the element
                // is still queued for locking.
                packagesInfo.TryGetValue(packageUId, out packageName);
                var packageElementInfo = new PackageElementInfo
                {
                    ElementName = packageElementName,
                    PackageName = packageName,
                    Type = PackageStorageObjectType.Schema
                };
                packageElementsInfo.Add(packageElementInfo);
            }
            var packageElementUtilities = new PackageElementUtilities(UserConnection);
            // The return value and both out parameters come from TryLockPackageElements, replacing
            // the empty defaults set above.
            return packageElementUtilities.TryLockPackageElements(packageElementsInfo, out messages, out message);
        }

        /// <summary>
        /// Returns a tuple whose Item1 is SysSchema.Id and Item2 is SysSchema.UId, or null when
        /// nothing matches. Matching is limited to the given package and the current workspace.
        /// </summary>
        public Tuple<Guid, Guid> GetSchemaPackageInfo(string schemaName, Guid packageUId)
        {
            Guid currentWorkspaceId = UserConnection.Workspace.Id;
            if (string.IsNullOrEmpty(schemaName))
            {
                // The check runs before any query is built, so an empty name never reaches the
                // database.
                throw new ArgumentNullOrEmptyException("schemaName");
            }
            // The first branch matches a schema with the given name. The UNION ALL branch matches
            // a schema flagged ExtendParent whose parent schema has that name. Both branches are
            // limited to the same package and workspace.
            var esqSelect = new Select(UserConnection)
                .Column("SysSchema", "UId").Column("SysSchema", "Id")
                .From("SysSchema")
                .InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual("SysSchema", "SysPackageId")
                .Where("SysPackage", "UId").IsEqual(Column.Parameter(packageUId))
                .And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(currentWorkspaceId))
                .And("SysSchema", "Name").IsEqual(Column.Parameter(schemaName))
                .UnionAll(new Select(UserConnection)
                    .Column("SysSchema", "UId").Column("SysSchema", "Id")
                    .From("SysSchema")
                    .InnerJoin("SysSchema").As("ParentSchema").On("ParentSchema", "Id").IsEqual("SysSchema", "ParentId")
                    .InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual("SysSchema", "SysPackageId")
                    .Where("SysSchema", "ExtendParent").IsEqual(Column.Parameter(true))
                    .And("SysPackage", "UId").IsEqual(Column.Parameter(packageUId))
                    .And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(currentWorkspaceId))
                    .And("ParentSchema", "Name").IsEqual(Column.Parameter(schemaName)) as Select) as Select;
            // The executor and reader are disposed by using blocks, including on the early return
            // inside them.
            using (DBExecutor dbExecutor = UserConnection.EnsureDBConnection())
            {
                using (IDataReader reader = esqSelect.ExecuteReader(dbExecutor))
                {
                    // Only the first row is read. When both branches return rows, which one comes
                    // first is up to the database.
                    if (reader.Read())
                    {
                        var uIdColumnValue = reader.GetColumnValue<Guid>("UId");
                        return new Tuple<Guid, Guid>(reader.GetColumnValue<Guid>("Id"), uIdColumnValue);
                    }
                }
            }
            return null;
        }

        public int GetMaxEntitySchemaNameLength()
        {
            return UserConnection.MaxEntitySchemaNameLength;
        }

        /// <summary>
        /// Does nothing for null or empty input. Otherwise it installs the database structure for
        /// the listed schemas, passing false and a default ActionsConfig.
        /// </summary>
        public void SaveSchemaDBStructure(IEnumerable<Guid> schemaUIds)
        {
            if (schemaUIds.IsNullOrEmpty())
            {
                return;
            }
            DbStructureInstaller dbStructureInstaller = new DbStructureInstaller(UserConnection);
            dbStructureInstaller.InstallSchemas(schemaUIds, false, default(ActionsConfig));
        }

        /// <summary>
        /// Writes the content of the given client unit schemas from the database to their files.
        /// </summary>
        public void UpdateClienUnitSchemasFileContent(IEnumerable<Guid> schemaUIds)
        {
            // Runs on the application connection derived from UserConnection rather than on the
            // user connection itself.
            new ClientUnitUtilities(AppConnection).UpdateClientUnitsFromDB(schemaUIds, true);
        }

        /// <summary>
        /// Resolves the workspace builder from the container on each call and returns its compiler
        /// errors. An empty collection is whatever Build returns on success.
        /// </summary>
        public virtual CompilerErrorCollection BuildWorkspace()
        {
            var builder = CoreApiContainer.Resolve<IWorkspaceBuilder>();
            return builder.Build();
        }

        /// <summary>
        /// Loads every package of the current workspace, resolves their dependencies, and returns
        /// each package's direct dependency UIds. It also returns the package UIds in the reverse
        /// of the order OrderByTopology produces.
        /// </summary>
        public PackageHierarchyData BuildPackageHierarchy()
        {
            Dictionary<Guid, List<Guid>> packageHierarchy = new Dictionary<Guid, List<Guid>>();
            var storage = new PackageDBStorage(UserConnection.AppConnection, UserConnection.Workspace.Id);
            var packages = storage.LoadPackages();
            foreach (var package in packages)
            {
                // Packages must be in storage before LoadPackagesDependencies runs, because
                // dependencies are resolved against storage.Packages.
                storage.Add(package, true);
            }
            storage.LoadPackagesDependencies(storage.Packages);
            // This sequence is enumerated twice, by the loop below and by the Select in the
            // result, and both passes run over the same materialized list.
            var packagesTopologicalOrder =
                storage.Packages.Cast<Package>().ToList().OrderByTopology().Reverse();
            foreach (Package package in packagesTopologicalOrder)
            {
                var packageDependencies = new List<Guid>();
                foreach (Package dependency in package.DependsOn)
                {
                    packageDependencies.Add(dependency.UId);
                }
                // A package UId appearing twice would make Dictionary.Add throw ArgumentException.
                packageHierarchy.Add(package.UId, packageDependencies);
            }
            return new PackageHierarchyData
            {
                PackageHierarchy = packageHierarchy,
                PackageTopologicalOrder = packagesTopologicalOrder.Select(package => package.UId).ToList()
            };
        }

        public Dictionary<Guid, string> GetAvailablePackages() {
            return WorkspaceUtilities.GetAvailablePackages(UserConnection);
        }

        /// <summary>
        /// Always returns twelve entries in this fixed order. Only Text and Float get subtypes;
        /// every other entry passes an empty array and so has an empty subtype list.
        /// </summary>
        public List<DataValueTypeInfo> GetDataValueTypeInfo()
        {
            var dataValueTypesList = new List<DataValueTypeInfo>();
            dataValueTypesList.Add(InitDataValueTypeGroupInfo("Strings", "Text", new []{ "ShortText", "MediumText", "LongText", "MaxSizeText" }));
            dataValueTypesList.Add(InitDataValueTypeGroupInfo("Numbers", "Float", new []{ "Float1", "Float2", "Float3", "Float4", "Float8" }));
            dataValueTypesList.Add(InitDataValueTypeGroupInfo("Numbers", "Integer", new string[0]));
            dataValueTypesList.Add(InitDataValueTypeGroupInfo("Numbers", "Money", new string[0]));
            dataValueTypesList.Add(InitDataValueTypeGroupInfo("Others", "Boolean", new string[0]));
            dataValueTypesList.Add(InitDataValueTypeGroupInfo("Others", "Image", new string[0]));
            dataValueTypesList.Add(InitDataValueTypeGroupInfo("Others", "Color", new string[0]));
            dataValueTypesList.Add(InitDataValueTypeGroupInfo("Others", "Binary", new string[0]));
            dataValueTypesList.Add(InitDataValueTypeGroupInfo("Dictionaries", "Lookup", new string[0]));
            dataValueTypesList.Add(InitDataValueTypeGroupInfo("Dates", "DateTime", new string[0]));
            dataValueTypesList.Add(InitDataValueTypeGroupInfo("Dates", "Date", new string[0]));
            dataValueTypesList.Add(InitDataValueTypeGroupInfo("Dates", "Time", new string[0]));
            return dataValueTypesList;
        }

        public void UpdatePackageSchemaData(UpdatePackageSchemaDataRequest updatePackageSchemaDataRequest)
        {
            var packageUId = updatePackageSchemaDataRequest.PackageUId;
            var packageId = PackageElementUtilities.GetPackageIdByUId(packageUId);
            string packageSchemaDataEntityName = updatePackageSchemaDataRequest.EntitySchemaName;
            var packageSchemaDataRecordIdList = updatePackageSchemaDataRequest.RecordList;
            var packageSchemaDataName = updatePackageSchemaDataRequest.PackageSchemaDataName;
            var serializedFilters = updatePackageSchemaDataRequest.SerializedFilters;
            var packageSchemaDataEntitySchemaQuery = new EntitySchemaQuery(UserConnection.EntitySchemaManager, packageSchemaDataEntityName);
            // With explicit columns, only those are selected plus the primary column. With none,
            // every schema column is added.
            if (updatePackageSchemaDataRequest.Columns.Any())
            {
                if (packageSchemaDataEntitySchemaQuery.PrimaryQueryColumn != null)
                {
                    // Forces the primary column into the select even though it may not be among
                    // the requested columns.
                    packageSchemaDataEntitySchemaQuery.PrimaryQueryColumn.IsAlwaysSelect = true;
                }
                foreach (var column in updatePackageSchemaDataRequest.Columns)
                {
                    packageSchemaDataEntitySchemaQuery.AddColumn(column);
                }
            }
            else
            {
                packageSchemaDataEntitySchemaQuery.AddAllSchemaColumns();
            }
            // An empty record list adds no filter, so every record of the entity is included in
            // the saved data.
            if (packageSchemaDataRecordIdList.ToArray().Any())
            {
                // A single Equal filter on the primary column carries every listed Id as a
                // parameter, which selects rows whose Id is any of them.
                packageSchemaDataEntitySchemaQuery.Filters.Add(packageSchemaDataEntitySchemaQuery.CreateFilterWithParameters(FilterComparisonType.Equal,
                    packageSchemaDataEntitySchemaQuery.RootSchema.PrimaryColumn.Name, packageSchemaDataRecordIdList.ToArray()));
            }
            PackageElementUtilities.SavePackageSchemaData(packageSchemaDataName, packageId,
                packageSchemaDataEntitySchemaQuery, serializedFilters, updatePackageSchemaDataRequest.ForceUpdateColumns);
        }

        public Guid ForceGetCurrentPackageUId()
        {
            return WorkspaceUtilities.ForceGetCurrentPackageUId(UserConnection);
        }

        /// <summary>
        /// Input is a root schema UId followed by column UIds, separated by dots. Each column is
        /// resolved from the growing meta path against the root schema. For example, "R.A.B" looks
        /// up "A" and then "A.B", giving "CaptionOfA.CaptionOfB". The root schema's caption is not
        /// included. At least one column segment is required: with only the root UId, the builder
        /// stays empty and the final Remove throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetColumnCaptionPathByMetaPath(string jsonConfig)
        {
            string[] splitJsonConfig = jsonConfig.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            // Throws FormatException if the first segment is not a Guid.
            Guid rootSchemaUId = new Guid(splitJsonConfig[0]);
            EntitySchema rootEntitySchema = UserConnection.EntitySchemaManager.GetInstanceByUId(rootSchemaUId);
            StringBuilder result = new StringBuilder();
            StringBuilder schemaColumnMetaPath = new StringBuilder();
            for (int index = 1; index < splitJsonConfig.Length; index++) {
                string metaPathItem = splitJsonConfig[index];
                if (index != 1) {
                    schemaColumnMetaPath.Append(".");
                }
                schemaColumnMetaPath.Append(metaPathItem);
                // An unresolvable meta path returns no column here, and the Caption read then
                // throws.
                EntitySchemaColumn schemaColumn = rootEntitySchema.FindSchemaColumnByMetaPath(schemaColumnMetaPath.ToString());
                result.AppendFormat("{0}.", schemaColumn.Caption.Value);
            }
            // Drops the trailing dot appended after the last caption.
            result.Remove(result.Length - 1, 1);
            return result.ToString();
        }

        /// <summary>
        /// Input is a root schema caption followed by column captions, separated by dots. For
        /// example, "Contact.Account.Owner" finds the Contact schema, looks up Account in it, and
        /// then looks up Owner in Account's reference schema. The result is
        /// "{contactSchemaUId}.{accountColumnUId}.{ownerColumnUId}", with each UId wrapped in
        /// braces. A caption that itself contains a dot is split apart.
        /// </summary>
        public string GetColumnMetaPathByCaptionPath(string jsonConfig)
        {
            string[] splitCaptionPath = jsonConfig.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            string rootSchemaCaption = splitCaptionPath[0];
            IManagerItem managerItemRootSchema = UserConnection.EntitySchemaManager.FindItemByCaption(rootSchemaCaption);
            if (managerItemRootSchema == null)
            {
                throw new ItemNotFoundException(string.Format(new LocalizableString("Norlelia.Nui",
                    "ServiceModel.WebService.Exception.EntitySchemaNotFoundBy.Caption"), rootSchemaCaption));
            }
            EntitySchema rootEntitySchema = UserConnection.EntitySchemaManager.GetInstanceByUId(managerItemRootSchema.UId);
            StringBuilder metaPath = new StringBuilder();
            // With only the root caption, the loop does not run and the trailing-dot removal
            // leaves just "{rootUId}".
            metaPath.AppendFormat("{{{0}}}.", rootEntitySchema.UId);
            EntitySchema entitySchema = rootEntitySchema;
            for(int index = 1; index < splitCaptionPath.Length; index++) 
            {
                string schemaColumnCaption = splitCaptionPath[index];
                // An unmatched caption returns null, and the UId read below then throws
                // NullReferenceException.
                EntitySchemaColumn schemaColumn = FindEntityColumnByCaption(schemaColumnCaption, entitySchema);
                metaPath.AppendFormat("{{{0}}}.", schemaColumn.UId);
                // Every column except the last must have a reference schema, because the next
                // caption is searched in it.
                entitySchema = schemaColumn.ReferenceSchema;
            }
            metaPath.Remove(metaPath.Length - 1, 1);
            return metaPath.ToString();
        }

        /// <summary>
        /// Each method from here on loads the schema instance by UId and delegates the path
        /// conversion or column lookup to EntitySchema.
        /// </summary>
        public string GetSchemaColumnMetaPathByPath(Guid entitySchemUId,
            string schemaColumnPath)
        {
            return UserConnection.EntitySchemaManager.GetInstanceByUId(entitySchemUId).GetSchemaColumnMetaPathByPath(schemaColumnPath);
        }

        public string GetSchemaColumnPathByMetaPath(Guid entitySchemUId,
            string schemaColumnMetaPath)
        {
            return UserConnection.EntitySchemaManager.GetInstanceByUId(entitySchemUId).GetSchemaColumnPathByMetaPath(schemaColumnMetaPath);
        }

        /// <summary>
        /// Returns the UId of the column's data value type, not the type object.
        /// </summary>
        public Guid GetSchemaColumnDataValueTypeByMetaPath(Guid entitySchemUId,
            string schemaColumnMetaPath)
        {
            return UserConnection.EntitySchemaManager.GetInstanceByUId(entitySchemUId).GetSchemaColumnByMetaPath(schemaColumnMetaPath).DataValueType.UId;
        }

        public Guid GetSchemaColumnReferenceSchemaUIdByMetaPath(Guid entitySchemUId,
            string schemaColumnMetaPath)
        {
            return UserConnection.EntitySchemaManager.GetInstanceByUId(entitySchemUId).GetSchemaColumnByMetaPath(schemaColumnMetaPath).ReferenceSchemaUId;
        }

        public string GetSchemaColumnCaptionPathByPath(Guid entitySchemUId,
            string schemaColumnPath)
        {
            // Joins the captions along the path with "." as the separator.
            return (string)UserConnection.EntitySchemaManager.GetInstanceByUId(entitySchemUId).GetSchemaColumnFullCaptionByPath(schemaColumnPath, ".");
        }

        public EntitySchemaColumn GetSchemaColumnByMetaPath(Guid entitySchemUId,
            string schemaColumnMetaPath)
        {
            return UserConnection.EntitySchemaManager.GetInstanceByUId(entitySchemUId).GetSchemaColumnByMetaPath(schemaColumnMetaPath);
        }
        #endregion

    }
}
