using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using Norlelia.Common;
using Norlelia.Core.Entities;

namespace Norlelia.Core.Packages
{
	#region Class: PackageElementUtilities

	/// <summary>
	/// Represents utilities to manage package elements.
	/// Represents utilities to view and manage packages elements content.
	/// </summary>
	public class PackageElementUtilities
	{

		#region Fields: Private

		/// <summary>
		/// User connection instance.
		/// Экземпляр пользовательского соединения.
		/// </summary>
		private readonly Core.UserConnection _userConnection;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="PackageElementUtilities"/> class.
		/// Инициализирует новый экземпляр класса <see cref="PackageElementUtilities"/>.
		/// </summary>
		/// <param name="userConnection">User connection.
		/// Пользовательское соединение.</param>
		public PackageElementUtilities(Core.UserConnection userConnection) {
			if (userConnection == null) {
				throw new ArgumentNullOrEmptyException("userConnection");
			}
			_userConnection = userConnection;
		}

		#endregion

		#region Properties: Private

		/// <summary>
		/// Gets the identifier of the current workspace.
		/// Returns the identifier of the current workspace.
		/// Получает идентификатор текущего рабочего пространства.
		/// Возвращает идентификатор текущего рабочего пространства.
		/// </summary>
		private Guid WorkspaceId => _userConnection.Workspace.Id;

		/// <summary>
		/// Gets the application connection instanse.
		/// Возвращает экземпляр соединения с приложением.
		/// Экземпляр соединения с приложением.
		/// </summary>
		private AppConnection AppConnection => _userConnection.AppConnection;

		#endregion

		#region Methods: Private

		/// <summary>
		/// Trying to lock all package elements exclusively.
		/// Попытка блокировки всех элементов пакетов в режиме несовместного доступа.
		/// </summary>
		/// <param name="packageElementsInfo">Package elements collection.
		/// Коллекция элементов пакета.</param>
		/// <param name="message">Error message.
		/// Сообщение об ошибке.</param>
		/// <returns><c>true</c> - elements locked successfully; otherwise - <c>false</c>.
		/// <c>true</c> - элементы заблокированы успешно; иначе <c>false</c>.</returns>
		private bool InternalTryLockPackageElements(
				Collection<PackageElementInfo> packageElementsInfo, out string message) {
			message = string.Empty;
			// An empty collection counts as success: nothing needs locking, so the message stays
			// empty and no locker is created.
			if (!packageElementsInfo.Any()) {
				return true;
			}
			PackageStorageObjectType packageElementType = packageElementsInfo.First().Type;
			// The locker is chosen from the first element's type alone, so every element in the
			// collection is expected to be of that same type; a mixed collection is locked as if
			// all were of the first type.
			PackageElementLocker locker = GetPackageElementLocker(packageElementType);
			if (!locker.TryLockElements(packageElementsInfo, out message)) {
				return false;
			}
			var workspaceUtilities = new WorkspaceUtilities(AppConnection, WorkspaceId);
			// The local lock flags are set only after the version-control lock succeeded, so a
			// failed lock leaves the workspace records unchanged.
			workspaceUtilities.SetElementsIsLockedStatus(packageElementsInfo, true, true);
			return true;
		}

		/// <summary>
		/// Finds a schema data UId by a schema data name.
		/// </summary>
		/// <param name="packageId">The identifier of a package containing schema data.</param>
		/// <param name="schemaDataName">The schema data name.</param>
		/// <returns>The schema data UId or an empty identifier.</returns>
		private Guid FindSchemaDataUIdByName(Guid packageId, string schemaDataName) {
			return WorkspaceUtilities.FindSchemaDataUIdByName(packageId, schemaDataName, _userConnection);
		}

		/// <summary>
		/// To return a name of the database table which contains information about package elements.
		/// </summary>
		/// <param name="packageElementType">The type of the package
		/// elements ("SysPackageSchema","SysPackageSqlScript", etc.)</param>
		/// <returns>The name of the database table which contains information about package elements.</returns>
		private string GetPackageElementSchemaName(PackageStorageObjectType packageElementType) {
			string packageElementSchemaName;
			switch (packageElementType) {
				case PackageStorageObjectType.SqlScript:
					packageElementSchemaName = "SysPackageSqlScript";
					break;
				case PackageStorageObjectType.Data:
					packageElementSchemaName = "SysPackageSchemaData";
					break;
				default:
					throw new UnsupportedTypeException(packageElementType.ToString());
			}
			return packageElementSchemaName;
		}

		/// <summary>
		/// Creates a package element info DB query.
		/// </summary>
		/// <param name="elementId">The identifier of a package element.</param>
		/// <param name="packageElementType">The package element type.</param>
		/// <returns>Package element info DB query.</returns>
		private DB.Select CreatePackageElementInfoSelect(Guid elementId, PackageStorageObjectType packageElementType) {
			string packageElementSchemaName = GetPackageElementSchemaName(packageElementType);
			return new DB.Select(_userConnection)
				.Column("SysPackage", "Name").As("PackageName")
				.Column(packageElementSchemaName, "Name").As("ElementName")
				.Column(packageElementSchemaName, "IsLocked").As("ElementIsLocked")
				.From(packageElementSchemaName)
					.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual(packageElementSchemaName, "SysPackageId")
					.Where(packageElementSchemaName, "Id").IsEqual(DB.Column.Parameter(elementId)) as DB.Select;
		}

		/// <summary>
		/// Trying to lock package element.
		/// </summary>
		/// <param name="elementId">The identifier of a package element.</param>
		/// <param name="packageElementType">The package element type.</param>
		/// <returns><c>true</c> - lock successfully, otherwise - <c>false</c>.</returns>
		private bool TryLockElement(Guid elementId, PackageStorageObjectType packageElementType) {
			bool isElementLocked = false;
			CreatePackageElementInfoSelect(elementId, packageElementType).ExecuteReader(dr => {
				// An element already flagged as locked in this workspace is accepted as is, with
				// no further version-control call.
				if (dr.GetColumnValue<bool>("ElementIsLocked")) {
					isElementLocked = true;
					return;
				}
				string packageName = dr.GetColumnValue<string>("PackageName");
				string elementName = dr.GetColumnValue<string>("ElementName");
				string validationMessage;
				if (GetPackageElementLocker(packageElementType).TryLockElement(packageName, elementName, elementId,
				                                                               out validationMessage)) {
					isElementLocked = true;
					return;
				}
				// A refused lock escapes the reader callback as an exception rather than a false
				// return; TryLockElementBeforeSave turns it into a generic localized message.
				throw new SvnLockException(validationMessage);
			});
			// Stays false when the select returns no row, i.e. no element with this identifier
			// exists for the given type.
			return isElementLocked;
		}

		/// <summary>
		/// Gets the schema name by identifier.
		/// </summary>
		/// <param name="schemaUId">The schema UId.</param>
		/// <returns>The schema name.</returns>
		private string GetSchemaName(Guid schemaUId) {
			return (new DB.Select(_userConnection)
					.Column("Name")
					.From("VwSysSchemaInWorkspace")
					.Where("UId").IsEqual(DB.Column.Parameter(schemaUId))
					.And("SysWorkspaceId").IsEqual(DB.Column.Parameter(WorkspaceId)) as DB.Select
				).ExecuteScalar<string>();
		}

		/// <summary>
		/// Deletes the package schema data columns.
		/// </summary>
		/// <param name="schemaDataId">The schema data identifier.</param>
		private void DeletePackageSchemaDataColumns(Guid schemaDataId) {
			new DB.Delete(_userConnection).From("SysPackageSchemaDataColumn")
				.Where("SysPackageSchemaDataId").IsEqual(new DB.QueryParameter(schemaDataId))
				.Execute();
		}

		/// <summary>
		/// Deletes the package data LCZ.
		/// </summary>
		/// <param name="schemaDataId">The schema data identifier.</param>
		private void DeletePackageDataLcz(Guid schemaDataId) {
			new DB.Delete(_userConnection).From("SysPackageDataLcz")
				.Where("SysPackageSchemaDataId").IsEqual(DB.Column.Parameter(schemaDataId))
				.Execute();
		}

		/// <summary>
		/// Gets the column UIDs by query.
		/// </summary>
		/// <param name="query">The query.</param>
		/// <param name="entitySchema">The entity schema.</param>
		private Collection<Guid> GetColumnUIds(EntitySchemaQuery query, EntitySchema entitySchema) {
			var columnUIds = new Collection<Guid>();
			foreach (EntitySchemaQueryColumn queryColumn in query.Columns) {
				EntitySchemaColumn schemaColumn = entitySchema.Columns.FindByName(queryColumn.Name);
				if (schemaColumn != null) {
					columnUIds.Add(schemaColumn.UId);
				}
			}
			return columnUIds;
		}

		/// <summary>
		/// Saves the package schema data info.
		/// </summary>
		/// <param name="schemaDataDescriptor">The schema data descriptor.</param>
		/// <param name="packageId">The package identifier.</param>
		private Guid SavePackageSchemaDataInfo(PackageSchemaDataDescriptor schemaDataDescriptor, Guid packageId) {
			string schemaDataName = schemaDataDescriptor.Name;
			Guid schemaDataId = FindSchemaDataIdByUId(schemaDataDescriptor.UId);
			// The lock is taken before the name is validated, so an element with an invalid or
			// duplicate name may still end up locked while nothing is saved.
			if (!TryLockElementBeforeSave(schemaDataId, PackageStorageObjectType.Data)
				|| !GetIsSchemaDataNameCorrect(schemaDataName, schemaDataDescriptor.UId, GetPackageUIdById(packageId))) {
				// An empty identifier signals failure to the caller; later steps that receive it
				// work on no existing record.
				return Guid.Empty;
			}
			var sysPackageSchemaData = new Core.Configuration.SysPackageSchemaData(_userConnection);
			// The record is created only when not found; package, schema and UId are
			// assigned just in that case, so an existing record keeps its own.
			if (!sysPackageSchemaData.FetchFromDB(schemaDataId, true)) {
				Guid schemaId = WorkspaceUtilities.GetSchemaIdByUId(schemaDataDescriptor.Schema.UId, _userConnection);
				sysPackageSchemaData.SetDefColumnValues();
				sysPackageSchemaData.SetColumnValue("SysPackageId", packageId);
				sysPackageSchemaData.SetColumnValue("SysSchemaId", schemaId);
				// The descriptor's UId is used when given; otherwise a new random UId is assigned.
				sysPackageSchemaData.SetColumnValue("UId", GuidUtilities.IsEmpty(schemaDataDescriptor.UId)
					? Guid.NewGuid() : schemaDataDescriptor.UId);
			}
			sysPackageSchemaData.SetColumnValue("Name", schemaDataName);
			sysPackageSchemaData.SetColumnValue("InstallType", schemaDataDescriptor.InstallType);
			sysPackageSchemaData.SetColumnValue("IsChanged", true);
			// The record is saved as changed and locked, matching the lock taken just above.
			sysPackageSchemaData.SetColumnValue("IsLocked", true);
			sysPackageSchemaData.Save(true, true);
			return sysPackageSchemaData.GetTypedColumnValue<Guid>("Id");
		}

		/// <summary>
		/// Gets the UIDs of all or localizable only columns.
		/// </summary>
		/// <param name="schema">The schema.</param>
		/// <param name="columnUIds">The column UIDs.</param>
		/// <param name="isLocalizable">Only localizable columns if true; otherwise – only non-localizable.</param>
		/// <returns>The column UIDs.</returns>
		private IEnumerable<Guid> GetLocalizableColumnUIds(EntitySchema schema, IEnumerable<Guid> columnUIds,
			bool isLocalizable) {
			var uids = new List<Guid>();
			if (isLocalizable) {
				// The primary column is always included in the localizable set so each per-culture
				// row can be matched to its entity.
				uids.Add(schema.PrimaryColumn.UId);
			}
			foreach (Guid uid in columnUIds) {
				EntitySchemaColumn column = schema.Columns.GetByUId(uid);
				// GetByUId is used here, so every UId passed in must belong to the schema; unlike
				// FindByUId elsewhere there is no null check.
				if (column.IsLocalizable == isLocalizable) {
					uids.Add(column.UId);
				}
			}
			return uids;
		}

		/// <summary>
		/// Загрузка данных в пакет по схеме SysPackageSchemaDataLcz.
		/// </summary>
		/// <param name="sysSchemaDataId"> Идентификатор пакета</param>
		/// <param name="query">Запрос.</param>
		/// <param name="columnUIds">UIds колонок.</param>
		/// <param name="serializedFilters">Сериализованные данные об условиях отбора записей.</param>
		/// <param name="schema">Схема.</param>
		private void LoadDataLcz(Guid sysSchemaDataId, EntitySchemaQuery query,
			IEnumerable<Guid> columnUIds, string serializedFilters, EntitySchema schema) {
			Dictionary<Guid, string> cultures = Core.Configuration.SysCulture.GetSysCultures(_userConnection);
			IEnumerable<Guid> nonlocalizableColumns = GetLocalizableColumnUIds(schema, columnUIds, false);
			IEnumerable<Guid> localizableColumns = GetLocalizableColumnUIds(schema, columnUIds, true);
			// Old translations are removed first, so each load fully replaces them instead of
			// adding to them.
			DeletePackageDataLcz(sysSchemaDataId);
			foreach (Guid cultureId in cultures.Keys) {
				// The same query object is reused for every culture; after the loop it keeps the
				// last culture that was set.
				query.SetLocalizationCultureId(cultureId);
				EntityCollection collection = query.GetEntityCollection(_userConnection);
				// Non-localizable values are stored once, from the default-culture collection;
				// every culture, the default included, also gets its own localizable row.
				if (cultureId == GeneralResourceStorage.DefCultureId) {
					LoadData(sysSchemaDataId, collection, nonlocalizableColumns, serializedFilters);
				}
				LoadDataByCulture(sysSchemaDataId, cultureId, collection, localizableColumns);
			}
		}

		/// <summary>
		/// Загрузка данных в пакет по схеме SysPackageSchemaDataLcz.
		/// </summary>
		/// <param name="sysSchemaDataId">Идентификатор пакета.</param>
		/// <param name="cultureId">Идентификатор культуры.</param>
		/// <param name="lczEntityCollection">Коллекция сущностей для lcz-колонок.</param>
		/// <param name="lczColumnUIds"> UIds lcz-колонок. </param>
		private void LoadDataByCulture(Guid sysSchemaDataId, Guid cultureId, EntityCollection lczEntityCollection,
			IEnumerable<Guid> lczColumnUIds) {
			var packageDataLcz = new Core.Configuration.SysPackageDataLcz(_userConnection);
			packageDataLcz.SetColumnValue("SysPackageSchemaDataId", sysSchemaDataId);
			packageDataLcz.SetColumnValue("SysCultureId", cultureId);
			using (var stream = new MemoryStream()) {
				// Column names are written with the values so translation rows can be read without
				// the column list of the main data.
				new PackageSchemaDataUtilities(_userConnection) {
					SerializeColumnName = true
				}.Serialize(stream, lczEntityCollection, lczColumnUIds);
				packageDataLcz.SetStreamValue("Data", stream);
				packageDataLcz.Save(true, true);
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Redefined module data validation.
		/// </summary>
		/// <param name="schemaDataName">Package schema data name.</param>
		/// <param name="schemaDataUId">Package schema data UId.</param>
		/// <param name="packageUId">Package UId.</param>
		protected virtual bool GetIsSchemaDataNameAlreadyExist(string schemaDataName, Guid schemaDataUId,
				Guid packageUId) {
			var selectIsBuildinDataSchemaName = (DB.Select)new DB.Select(_userConnection)
					.Column(DB.Func.Count(DB.Column.Asterisk()))
					.From("SysPackageSchemaData")
						.InnerJoin("SysPackage").On("SysPackageSchemaData", "SysPackageId")
							.IsEqual("SysPackage", "Id")
					.Where("SysPackageSchemaData", "Name").IsEqual(DB.Column.Parameter(schemaDataName))
						.And("SysPackage", "UId").IsEqual(DB.Column.Parameter(packageUId))
						.And("SysPackage", "SysWorkspaceId").IsEqual(DB.Column.Parameter(WorkspaceId))
						.And("SysPackageSchemaData", "UId").IsNotEqual(DB.Column.Parameter(schemaDataUId));
			// Counts other elements with the same name in the same package and workspace; the
			// element's own UId is excluded so renaming to its current name is not a conflict.
			if (selectIsBuildinDataSchemaName.ExecuteScalar<int>() > 0) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Deletes a package element by its name.
		/// </summary>
		/// <param name="packageUId">The package UId.</param>
		/// <param name="packageElementName">The package element name.</param>
		/// <param name="packageElementType">The package element type.</param>
		protected virtual void DeletePackageElementInternal(Guid packageUId, string packageElementName,
				PackageStorageObjectType packageElementType) {
			string packageElementSchemaName = GetPackageElementSchemaName(packageElementType);
			DB.Select selectElementId = (DB.Select)new DB.Select(_userConnection)
					.Column(packageElementSchemaName, "Id")
					.From(packageElementSchemaName)
						.InnerJoin("SysPackage").As("Package").On("Package", "Id")
							.IsEqual(packageElementSchemaName, "SysPackageId")
					.Where("Package", "UId").In(DB.Column.Parameter(packageUId))
						.And("Package", "SysWorkspaceId").IsEqual(DB.Column.Parameter(WorkspaceId))
						.And(packageElementSchemaName, "Name").IsEqual(DB.Column.Parameter(packageElementName));
			// Deletes by an id subquery scoped to the package, workspace and name, so the same
			// element name in another package or workspace is not touched.
			new DB.Delete(_userConnection).From(packageElementSchemaName).Where("Id").IsEqual(selectElementId).Execute();
		}

		/// <summary>
		/// Indicates whether the SQLScript has dependances.
		/// </summary>
		/// <param name="packageUId">The package UId.</param>
		/// <param name="sqlScriptName">The SQLScript name.</param>
		/// <returns><c>true</c> - if a package has SQLScript dependances, otherwise - <c>false</c></returns>
		internal virtual bool GetHasSqlScriptDependants(Guid packageUId, string sqlScriptName) {
			// Counts scripts that depend on the named script; any count above zero blocks
			// deletion.
			return ((DB.Select)new DB.Select(_userConnection)
					.Column(DB.Func.Count("Dependency", "SysSqlScriptId"))
					.From("SysSqlScriptDependency").As("Dependency")
						.InnerJoin("SysPackageSqlScript").As("Script").On("Script", "Id")
							.IsEqual("Dependency", "DependOnSqlScriptId")
						.InnerJoin("SysPackage").As("Package").On("Package", "Id").IsEqual("Script", "SysPackageId")
						.Where("Package", "UId").IsEqual(DB.Column.Parameter(packageUId))
						.And("Package", "SysWorkspaceId").IsEqual(DB.Column.Parameter(WorkspaceId))
						.And("Script", "Name")
						.IsEqual(DB.Column.Parameter(sqlScriptName))).ExecuteScalar<int>() > 0;
		}

		/// <summary>
		/// Gets the schema id by UId.
		/// </summary>
		/// <param name="schemaUId">The schema UId.</param>
		/// <returns>The schema id.</returns>
		internal virtual Guid GetSchemaIdByUId(Guid schemaUId) {
			return WorkspaceUtilities.GetSchemaIdByUId(schemaUId, _userConnection);
		}

		/// <summary>
		/// Gets the schema UId by id.
		/// </summary>
		/// <param name="schemaId">The schema id.</param>
		/// <returns>The schema UId.</returns>
		internal virtual Guid GetSchemaUIdById(Guid schemaId) {
			return WorkspaceUtilities.GetSchemaUIdById(schemaId, _userConnection);
		}

		/// <summary>
		/// Gets the name of the package by its ID.
		/// </summary>
		/// <param name="packageUId">The package UId.</param>
		/// <returns>The package name.</returns>
		internal virtual string GetPackageNameByUId(Guid packageUId) {
			return WorkspaceUtilities.GetPackageNameByUId(_userConnection, packageUId);
		}

		/// <summary>
		/// Gets the ID of the package by its UId.
		/// </summary>
		/// <param name="packageUId">The package UId.</param>
		/// <returns>The package id.</returns>
		internal virtual Guid GetPackageIdByUId(Guid packageUId) {
			return WorkspaceUtilities.GetPackageIdByUId(packageUId, _userConnection);
		}

		/// <summary>
		/// Gets the package UId by its id.
		/// </summary>
		/// <param name="packageId">The package id.</param>
		/// <returns>The package UId.</returns>
		internal virtual Guid GetPackageUIdById(Guid packageId) {
			return WorkspaceUtilities.GetPackageUIdById(packageId, _userConnection);
		}

		/// <summary>
		/// Finds a schema data id by its UId.
		/// </summary>
		/// <param name="schemaDataUId">The data schema UId.</param>
		/// <returns>The schema data id or an empty identifier.</returns>
		internal virtual Guid FindSchemaDataIdByUId(Guid schemaDataUId) {
			return WorkspaceUtilities.FindSchemaDataIdByUId(schemaDataUId, _userConnection);
		}

		/// <summary>
		/// Gets the schema data ID by UId.
		/// </summary>
		/// <param name="schemaDataUId">The data schema UId.</param>
		/// <returns>The schema data id.</returns>
		internal virtual Guid GetSchemaDataIdByUId(Guid schemaDataUId) {
			return WorkspaceUtilities.GetSchemaDataIdByUId(schemaDataUId, _userConnection);
		}

		/// <summary>
		/// Gets a schema data UId by id.
		/// </summary>
		/// <param name="schemaDataId">The data schema id.</param>
		/// <returns>The schema data UId.</returns>
		internal virtual Guid GetSchemaDataUIdById(Guid schemaDataId) {
			return WorkspaceUtilities.GetSchemaDataUIdById(schemaDataId, _userConnection);
		}

		/// <summary>
		/// Indicates whether a package is foreign.
		/// </summary>
		/// <param name="packageUId">The package UId.</param>
		/// <returns><c>true</c> if a package is foreign, <c>false</c> if a package isn`t foreign.</returns>
		internal virtual bool GetIsPackageForeignByUId(Guid packageUId) {
			return WorkspaceUtilities.GetIsPackageForeignByUId(_userConnection, packageUId);
		}

		/// <summary>
		/// Indicates whether a schema data name is correct.
		/// </summary>
		/// <param name="schemaDataName">The schema data name.</param>
		/// <param name="elementUId">The package elemnet UId.</param>
		/// <param name="sysPackageId">The package identifier.</param>
		/// <returns><c>true</c> if the name is correct, <c>false</c> if the name isn`t correct.</returns>
		internal virtual bool GetIsSchemaDataNameCorrect(string schemaDataName, Guid elementUId, Guid sysPackageId) {
			// A name must be a valid identifier and unique within the package; the identifier
			// check runs first and skips the database query when it fails.
			return (StringUtilities.IsValidIdentifier(schemaDataName))
				&& (!GetIsSchemaDataNameAlreadyExist(schemaDataName, elementUId, sysPackageId));
		}

		/// <summary>
		/// Gets a package element locker instance.
		/// By the specified type of element.
		/// </summary>
		/// <param name="packageElementType">The package element type.</param>
		/// <returns>The package element locker instance.</returns>
		internal virtual PackageElementLocker GetPackageElementLocker(PackageStorageObjectType packageElementType) {
			switch (packageElementType) {
				case PackageStorageObjectType.Schema:
					return new SchemaLocker(_userConnection);
				case PackageStorageObjectType.Assembly:
					return new AssemblyLocker(_userConnection);
				case PackageStorageObjectType.SqlScript:
					return new SqlScriptLocker(_userConnection);
				case PackageStorageObjectType.Data:
					return new SchemaDataLocker(_userConnection);
				default:
					throw new UnsupportedTypeException(packageElementType.ToString());
			}
		}

		/// <summary>
		/// Загрузка данных в пакет.
		/// </summary>
		/// <param name="sysSchemaDataId">Идентификатор пакета.</param>
		/// <param name="query">Запрос.</param>
		internal void LoadData(Guid sysSchemaDataId, EntitySchemaQuery query) {
			// Only query columns that exist in the schema by name are stored; columns that cannot
			// be found are skipped.
			var columnUIds = new Collection<Guid>();
			EntitySchema schema = query.GetSchema();
			foreach (EntitySchemaQueryColumn queryColumn in query.Columns) {
				EntitySchemaColumn schemaColumn = schema.Columns.FindByName(queryColumn.Name);
				if (schemaColumn != null) {
					columnUIds.Add(schemaColumn.UId);
				}
			}
			LoadData(sysSchemaDataId, query, columnUIds, null);
		}

		/// <summary>
		/// Сохранение sql-скрипта в пакет.
		/// </summary>
		/// <param name="sqlScriptId">Идентификатор сохраняемого sql-скрипта.</param>
		/// <param name="packageElement">Разбираемый элемент пакета.</param>
		/// <returns>истину - если sql-скрипт успешно сохранен; иначе - <c>false</c></returns>
		internal bool SavePackageSqlScript(Guid sqlScriptId, Entity packageElement) {
			if (!TryLockElementBeforeSave(sqlScriptId, PackageStorageObjectType.SqlScript)) {
				return false;
			}
			var isSaveSuccessful = false;
			// Nothing is saved when the script record does not exist; the method then returns
			// false even though the lock succeeded.
			if (packageElement.FetchFromDB(sqlScriptId, true)) {
				packageElement.SetColumnValue("IsChanged", true);
				packageElement.SetColumnValue("ModifiedOn", _userConnection.CurrentUser.GetCurrentDateTime());
				isSaveSuccessful = packageElement.Save(true, true);
			}
			return isSaveSuccessful;
		}

		/// <summary>
		/// Saves a single data column setting after locking its data element; the row is found by
		/// data element and column UId and created if absent.
		/// </summary>
		internal bool SavePackageSchemaDataColumn(Guid schemaDataId, Guid columnUId, bool isForceUpdate, bool isKey,
				Core.Configuration.SysPackageSchemaDataColumn sysPackageSchemaDataColumn,
				EntitySchemaColumn entitySchemaColumn) {
			if (!TryLockElementBeforeSave(schemaDataId, PackageStorageObjectType.Data)) {
				return false;
			}
			var conditions = new Dictionary<string, object> {
				{ "SysPackageSchemaData", schemaDataId },
				{ "PackageSchemaColumnUId", columnUId }
			};

			if (!sysPackageSchemaDataColumn.FetchFromDB(conditions, true)) {
				sysPackageSchemaDataColumn.SetDefColumnValues();
				sysPackageSchemaDataColumn.SysPackageSchemaDataId = schemaDataId;
				sysPackageSchemaDataColumn.PackageSchemaColumnUId = columnUId;
			}
			sysPackageSchemaDataColumn.IsForceUpdate = isForceUpdate;
			sysPackageSchemaDataColumn.IsKey = isKey;
			// Without a schema column the name and data type stay as fetched, or as defaults for a
			// new row.
			if (entitySchemaColumn != null) {
				sysPackageSchemaDataColumn.ColumnName = entitySchemaColumn.Name;
				sysPackageSchemaDataColumn.DataValueTypeUId = entitySchemaColumn.DataValueTypeUId;
			}
			return sysPackageSchemaDataColumn.Save(true, true);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Checks the possibility of proper conservation.
		/// </summary>
		/// <param name="elementId">The package element identifier.</param>
		/// <param name="packageElementType">The type of the package
		/// elements ("SysPackageSchema","SysPackageSqlScript", etc.)</param>
		/// <returns><c>true</c> - if it is possible to save package element; otherwise - <c>false</c>.</returns>
		public bool TryLockElementBeforeSave(Guid elementId, PackageStorageObjectType packageElementType) {
			// An empty identifier means the element is new and not saved yet, so there is nothing
			// to lock and saving may proceed.
			if (GuidUtilities.IsEmpty(elementId)) {
				return true;
			}
			try {
				return TryLockElement(elementId, packageElementType);
			} catch (SvnLockException) {
				// The original lock message is replaced by a fixed localized text, so callers
				// never see the element-specific reason.
				throw new SvnLockException(new LocalizableString("Norlelia.Core",
					"SqlScriptUtilities.Message.SvnProcessWasBroken"));
			}
		}

		/// <summary>
		/// Сохранение колонок сущности схимы пакета.
		/// </summary>
		/// <param name="schemaDataId">Идентификатор сущности схимы пакета.</param>
		/// <param name="schemaColumns">Коллекция колонок сущности.</param>
		/// <param name="entitySchema">Схема сущности.</param>
		public void SavePackageSchemaDataColumns(Guid schemaDataId, IEnumerable<Guid> schemaColumns,
				EntitySchema entitySchema) {
			// All existing column rows are deleted first, so the given list becomes the full new
			// set.
			DeletePackageSchemaDataColumns(schemaDataId);
			var sysPackageSchemaDataColumn = new Core.Configuration.SysPackageSchemaDataColumn(_userConnection);
			Guid uIdPrimaryColumn = Guid.Empty;
			if (entitySchema != null && entitySchema.PrimaryColumn != null) {
				uIdPrimaryColumn = entitySchema.PrimaryColumn.UId;
			}
			foreach (Guid schemaColumnUid in schemaColumns) {
				// One entity instance is reused; resetting defaults, a new Id and the New state on
				// each pass makes every save an insert instead of an update of the last row.
				sysPackageSchemaDataColumn.SetDefColumnValues();
				sysPackageSchemaDataColumn.Id = Guid.NewGuid();
				sysPackageSchemaDataColumn.StoringState = Core.Configuration.StoringObjectState.New;
				sysPackageSchemaDataColumn.SysPackageSchemaDataId = schemaDataId;
				sysPackageSchemaDataColumn.PackageSchemaColumnUId = schemaColumnUid;
				sysPackageSchemaDataColumn.IsForceUpdate = false;
				// Only the primary column is marked as key; with no schema or no primary column,
				// the empty UId matches no real column.
				sysPackageSchemaDataColumn.IsKey = uIdPrimaryColumn == schemaColumnUid;
				if (entitySchema != null) {
					EntitySchemaColumn column = entitySchema.Columns.FindByUId(schemaColumnUid);
					if (column != null) {
						sysPackageSchemaDataColumn.ColumnName = column.Name;
						sysPackageSchemaDataColumn.DataValueTypeUId = column.DataValueTypeUId;
					}
				}
				sysPackageSchemaDataColumn.Save(true, true);
			}
		}

		/// <summary>
		/// Сохранение SQL-скрипта в пакет.
		/// </summary>
		/// <param name="sqlScript">Сохраняемый SQL-скрипт.</param>
		/// <param name="sqlScriptText">Текст SQL-скрипта.</param>
		/// <returns>истину - если sql-скрипт успешно сохранен; иначе - <c>false</c>.</returns>
		public Guid SaveSqlScript(SqlScriptDescriptor sqlScript, string sqlScriptText) {
			// The rights check comes before any lookup or lock, so a user without rights changes
			// nothing.
			if (!_userConnection.DBSecurityEngine.GetCanModifyPackageElement()) {
				throw new SecurityException(string.Format(new LocalizableString("Norlelia.Core",
					"PackageSqlScriptEdit.Exception.NotEnoughRightsForModifying"), sqlScript.Name));
			}
			Guid sqlScriptId = WorkspaceUtilities.FindSqlScriptIdByUId(sqlScript.UId, _userConnection);
			if (!TryLockElementBeforeSave(sqlScriptId, PackageStorageObjectType.SqlScript)) {
				return Guid.Empty;
			}
			Guid packageId = WorkspaceUtilities.GetPackageIdByUId(sqlScript.Package.UId, _userConnection);
			Core.Configuration.SysPackageSqlScript sysPackageSqlScript
				= new Core.Configuration.SysPackageSqlScript(_userConnection);
			if (!sysPackageSqlScript.FetchFromDB(sqlScriptId, true)) {
				sysPackageSqlScript.SetDefColumnValues();
				sysPackageSqlScript.SetColumnValue("SysPackageId", packageId);
				sysPackageSqlScript.SetColumnValue("UId", sqlScript.UId);
			}
			DBEngineType dBEngineType = sqlScript.DBEngineType;
			// The script is marked for installation only when its engine type matches the current
			// database engine.
			bool isCurrentEngineTypeMatched = dBEngineType == _userConnection.DBEngine.DBEngineType;
			sysPackageSqlScript.SetColumnValue("Name", sqlScript.Name);
			sysPackageSqlScript.SetColumnValue("DBEngineType", dBEngineType);
			sysPackageSqlScript.SetColumnValue("InstallType", sqlScript.InstallType);
			// The script text is stored as UTF-8 bytes; a null text fails here after the lock has
			// already been taken.
			sysPackageSqlScript.SetBytesValue("Body", Encoding.UTF8.GetBytes(sqlScriptText));
			sysPackageSqlScript.SetColumnValue("IsChanged", true);
			sysPackageSqlScript.SetColumnValue("IsLocked", true);
			sysPackageSqlScript.SetColumnValue("NeedInstall", isCurrentEngineTypeMatched);
			sysPackageSqlScript.Save(true, true);
			return sysPackageSqlScript.GetTypedColumnValue<Guid>("Id");
		}

		/// <summary>
		/// Deletes the package SQLScript.
		/// </summary>
		/// <param name="packageUId">The package UId.</param>
		/// <param name="sqlScriptName">The name of the SQLScript to be deleted.</param>
		public void DeleteSqlScript(Guid packageUId, string sqlScriptName) {
			if (GuidUtilities.IsEmpty(packageUId)) {
				throw new ArgumentNullOrEmptyException("packageUId");
			}
			if (string.IsNullOrEmpty(sqlScriptName)) {
				throw new ArgumentNullOrEmptyException("sqlScriptName");
			}
			// Elements of foreign packages cannot be deleted; this and the dependency check both
			// run before any lock is requested.
			if (GetIsPackageForeignByUId(packageUId)) {
				throw new ForeignPackageException(
						string.Format(new LocalizableString("Norlelia.Core",
						"WorkspaceUtilities.Exception.PackageIsForeign"), sqlScriptName));
			}
			if (GetHasSqlScriptDependants(packageUId, sqlScriptName)) {
				throw new InvalidObjectStateException(
						string.Format(new LocalizableString("Norlelia.Core",
						"PackageSqlScriptUtilities.Exception.HasSqlScriptDependants"), sqlScriptName));
			}
			string packageName = GetPackageNameByUId(packageUId);
			var packageElementInfo = new PackageElementInfo(sqlScriptName, packageName);
			var remotePackageElementsInfo = new Collection<PackageElementInfo> { packageElementInfo };
			string message;
			PackageElementLocker sqlScriptLocker = GetPackageElementLocker(PackageStorageObjectType.SqlScript);
			// Only the version-control copy is locked before deleting; the local rows are removed
			// right after that.
			if (!sqlScriptLocker.TryLockExistingElementsInSvnOnly(remotePackageElementsInfo, out message)) {
				throw new SvnLockException(message);
			}
			DeletePackageElementInternal(packageUId, sqlScriptName, PackageStorageObjectType.SqlScript);
		}

		/// <summary>
		/// Saving package schema data info.
		/// </summary>
		/// <param name="schemaDataDescriptor">The schema data descriptor.</param>
		public Guid SavePackageSchemaDataInfo(PackageSchemaDataDescriptor schemaDataDescriptor) {
			if (!_userConnection.DBSecurityEngine.GetCanModifyPackageElement()) {
				throw new SecurityException(string.Format(new LocalizableString("Norlelia.Core",
						"DBSecurityEngine.Exception.CurrentUserCannotExecuteAdminOperation"), "CanManageSolution"));
			}
			Guid packageId = GetPackageIdByUId(schemaDataDescriptor.Package.UId);
			return SavePackageSchemaDataInfo(schemaDataDescriptor, packageId);
		}

		/// <summary>
		/// Загрузка данных в пакет.
		/// </summary>
		/// <param name="sysSchemaDataId">Идентификатор пакета.</param>
		/// <param name="query">Запрос.</param>
		/// <param name="columnUIds">UIds колонок.</param>
		/// <param name="serializedFilters">Сериализованные данные об условиях отбора записей.</param>
		public void LoadData(Guid sysSchemaDataId, EntitySchemaQuery query, IEnumerable<Guid> columnUIds,
				string serializedFilters) {
			EntitySchema schema = query.GetSchema();
			if (schema.IsLocalizable) {
				LoadDataLcz(sysSchemaDataId, query, columnUIds, serializedFilters, schema);
			} else {
				EntityCollection collection = query.GetEntityCollection(_userConnection);
				LoadData(sysSchemaDataId, collection, columnUIds, serializedFilters);
			}
		}

		/// <summary>
		/// Загрузка данных в пакет.
		/// </summary>
		/// <param name="sysSchemaDataId">Идентификатор пакета.</param>
		/// <param name="entities">Коллекция сущностей.</param>
		/// <param name="columnUIds">UIds колонок.</param>
		/// <param name="serializedFilters">Сериализованные данные об условиях отбора записей.</param>
		public void LoadData(Guid sysSchemaDataId, EntityCollection entities, IEnumerable<Guid> columnUIds,
				string serializedFilters) {
			var sysPackageSchemaData = new Core.Configuration.SysPackageSchemaData(_userConnection);
			// Returns without saving when the data element does not exist, for example when an
			// empty id came from a failed save.
			if (!sysPackageSchemaData.FetchFromDB(sysSchemaDataId, true)) {
				return;
			}
			// A null filter is stored as empty bytes, so the column always holds a value.
			sysPackageSchemaData.SetBytesValue("FilterData", Encoding.UTF8.GetBytes(serializedFilters ?? String.Empty));
			using (var stream = new MemoryStream()) {
				var utilities = new PackageSchemaDataUtilities(_userConnection);
				utilities.Serialize(stream, entities, columnUIds);
				sysPackageSchemaData.SetStreamValue("Data", stream);
				sysPackageSchemaData.Save(true, true);
			}
		}

		/// <summary>
		/// Gets unique package schema data name from its direct database query.
		/// The specified package descriptor is updated with the result schema data name.
		/// </summary>
		/// <param name="descriptor">The package descriptor to read SchemaData DB query and update resulting name.</param>
		/// <returns>Unique schema data name from its DB query.</returns>
		public string GetUniqueSchemaDataName(PackageSchemaDataDescriptor descriptor) {
			// Appends 1, 2, 3 and so on until the name is free: with "Contact" and "Contact1"
			// taken, the result is "Contact2".
			string schemaDataName = GetSchemaName(descriptor.Schema.UId);
			string uniqueSchemaDataName = schemaDataName;
			var index = 1;
			while (GetIsSchemaDataNameAlreadyExist(uniqueSchemaDataName, descriptor.UId, descriptor.Package.UId)) {
				uniqueSchemaDataName = schemaDataName + index++;
			}
			// The descriptor is updated as a side effect, besides returning the name.
			descriptor.Name = uniqueSchemaDataName;
			return uniqueSchemaDataName;
		}

		/// <summary>
		/// Сохранение данных схемы в пакет.
		/// </summary>
		/// <param name="schemaDataName">Имя сохраняемой схемы.</param>
		/// <param name="packageId">Идентификатор пакета.</param>
		/// <param name="query">Запрос к схеме.</param>
		/// <param name="serializedFilters">Сериализованные данные об условиях отбора записей.</param>
		public virtual Guid SavePackageSchemaData(string schemaDataName, Guid packageId, EntitySchemaQuery query,
				string serializedFilters) {
			Guid uId = FindSchemaDataUIdByName(packageId, schemaDataName);
			var schemaDataDescriptor = new PackageSchemaDataDescriptor {
				InstallType = SysPackageSchemaDataInstallType.FirstInstall,
				Name = schemaDataName,
				Schema = new SchemaDescriptor(query.RootSchema.UId, query.RootSchema.Name),
				UId = uId
			};

			// When this returns an empty id, no columns or data are written.
			Guid sysSchemaDataId = SavePackageSchemaDataInfo(schemaDataDescriptor, packageId);
			if (GuidUtilities.IsEmpty(sysSchemaDataId)) {
				return sysSchemaDataId;
			}
			EntityCollection collection = query.GetEntityCollection(_userConnection);
			EntitySchema schema = collection.Schema;
			Collection<Guid> columns = GetColumnUIds(query, schema);
			SavePackageSchemaDataColumns(sysSchemaDataId, columns, schema);
			LoadData(sysSchemaDataId, collection, columns, serializedFilters);
			return sysSchemaDataId;
		}

		/// <summary>
		/// Saves the schema data as the four-argument overload does, then marks the columns named in
		/// <paramref name="forceUpdateColumns"/> (names of columns of the root schema) to be updated on install
		/// even where the installed record was changed.
		/// </summary>
		public Guid SavePackageSchemaData(string schemaDataName, Guid packageId, EntitySchemaQuery query,
				string serializedFilters, IEnumerable<string> forceUpdateColumns) {
			Guid sysSchemaDataId = SavePackageSchemaData(schemaDataName, packageId, query, serializedFilters);
			if (forceUpdateColumns == null || GuidUtilities.IsEmpty(sysSchemaDataId)) {
				return sysSchemaDataId;
			}
			EntitySchema schema = query.RootSchema;
			Guid primaryColumnUId = schema.PrimaryColumn?.UId ?? Guid.Empty;
			foreach (string columnName in forceUpdateColumns) {
				EntitySchemaColumn column = schema.Columns.FindByName(columnName);
				if (column == null) {
					continue;
				}
				SavePackageSchemaDataColumn(sysSchemaDataId, column.UId, true, column.UId == primaryColumnUId,
					new Core.Configuration.SysPackageSchemaDataColumn(_userConnection), column);
			}
			return sysSchemaDataId;
		}

		/// <summary>
		/// Сохранение данных схемы в пакет.
		/// </summary>
		/// <param name="schemaDataName">Имя сохраняемой схемы.</param>
		/// <param name="packageId">Идентификатор пакета.</param>
		/// <param name="query">Запрос к схеме.</param>
		public Guid SavePackageSchemaData(string schemaDataName, Guid packageId, EntitySchemaQuery query) {
			return SavePackageSchemaData(schemaDataName, packageId, query, null);
		}

		/// <summary>
		/// Сохранение данных схемы в пакет.
		/// </summary>
		/// <param name="schemaDataDescriptor">Сохраняемые данные схемы.</param>
		/// <param name="query">Запрос к схеме.</param>
		public Guid SavePackageSchemaData(PackageSchemaDataDescriptor schemaDataDescriptor,
				EntitySchemaQuery query) {
			// A missing name is generated from the schema name and made unique within the package.
			if (String.IsNullOrEmpty(schemaDataDescriptor.Name)) {
				schemaDataDescriptor.Name = GetUniqueSchemaDataName(schemaDataDescriptor);
			}
			Guid schemaDataId = SavePackageSchemaDataInfo(schemaDataDescriptor);
			LoadData(schemaDataId, query);
			return schemaDataId;
		}

		/// <summary>
		/// Удаление элемента пакета.
		/// </summary>
		/// <param name="packageUId">Уникальный идентификатор пакета.</param>
		/// <param name="packageSchemaDataName">Имя удаляемого элемента.</param>
		public void DeletePackageSchemaData(Guid packageUId, string packageSchemaDataName) {
			if (GuidUtilities.IsEmpty(packageUId)) {
				throw new ArgumentNullOrEmptyException("packageUId");
			}
			if (string.IsNullOrEmpty(packageSchemaDataName)) {
				throw new ArgumentNullOrEmptyException("packageSchemaDataName");
			}

			if (GetIsPackageForeignByUId(packageUId)) {
				throw new ForeignPackageException(
						string.Format(new LocalizableString("Norlelia.Core",
						"WorkspaceUtilities.Exception.PackageIsForeign"), packageSchemaDataName));
			}

			string packageName = GetPackageNameByUId(packageUId);
			var packageElementInfo = new PackageElementInfo(packageSchemaDataName, packageName);
			var remotePackageElementsInfo = new Collection<PackageElementInfo> { packageElementInfo };
			string message;
			PackageElementLocker dataLocker = GetPackageElementLocker(PackageStorageObjectType.Data);
			if (!dataLocker.TryLockExistingElementsInSvnOnly(remotePackageElementsInfo, out message)) {
				throw new SvnLockException(message);
			}
			DeletePackageElementInternal(packageUId, packageSchemaDataName, PackageStorageObjectType.Data);
		}

		/// <summary>
		/// Trying to lock all package elements exclusively.
		/// Попытка блокировки всех элементов пакетов в режиме несовместного доступа.
		/// </summary>
		/// <param name="packageElementsInfo">Package elements collection.
		/// Коллекция элементов пакета.</param>
		/// <param name="foreignLockedPackageElements">The packages whose elements are locked from other workspaces.
		/// Пакеты, элементы которых заблокированы из других рабочих областей.</param>
		/// <param name="message">Error message.
		/// Сообщение об ошибке.</param>
		/// <returns><c>true</c> - elements locked successfully; otherwise - <c>false</c>.
		/// <c>true</c> - элементы заблокированы успешно; иначе <c>false</c>.</returns>
		public bool TryLockPackageElements(Collection<PackageElementInfo> packageElementsInfo,
				out Dictionary<string, string> foreignLockedPackageElements, out string message) {
			// The foreign-lock dictionary is always returned empty by this overload.
			foreignLockedPackageElements = new Dictionary<string, string>();
			return InternalTryLockPackageElements(packageElementsInfo, out message);
		}

		/// <summary>
		/// Trying to lock all package elements of a package exclusively.
		/// </summary>
		/// <param name="packageName">The package name.</param>
		/// <param name="packageElementNames">The collection of package element names.</param>
		/// <param name="message">Error message.</param>
		/// <param name="foreignLockedPackageElements">The packages whose elements are locked from other workspaces.</param>
		/// <returns>
		/// <c>true</c> - elements locked successfully; otherwise - <c>false</c>.
		/// </returns>
		public bool TryLockPackageElements(string packageName,
				Dictionary<PackageStorageObjectType, IEnumerable<string>> packageElementNames, out string message,
				out Dictionary<string, string> foreignLockedPackageElements) {
			if (string.IsNullOrEmpty(packageName)) {
				throw new ArgumentNullOrEmptyException("packageName");
			}
			if (CollectionUtilities.IsNullOrEmpty(packageElementNames)) {
				throw new ArgumentNullOrEmptyException("packageElements");
			}
			foreignLockedPackageElements = new Dictionary<string, string>();
			// A foreign package fails with a message instead of an exception, and no element lock
			// is tried.
			if (WorkspaceUtilities.GetIsPackageForeignByName(_userConnection, packageName)) {
				message = string.Format(new Norlelia.Common.LocalizableString("Norlelia.Core",
					"WorkspaceUtilities.Exception.PackageIsForeign"), packageName);
				return false;
			}
			var remotePackageElementsInfo =
				WorkspaceUtilities.BuildPackageElementInfoCollection(packageName, packageElementNames);
			return InternalTryLockPackageElements(remotePackageElementsInfo, out message);
		}

		/// <summary>
		/// Checks if package element has foreign lock.
		/// Проверяет, заблокирован ли элемент пакета из другого рабочего пространства (или с другого компьютера).
		/// </summary>
		/// <param name="packageName">The package name.</param>
		/// <param name="elementName">The package element name.</param>
		/// <param name="type">The package element type.</param>
		/// <param name="hasForeignLock">Outout, is foreign lock exists.</param>
		/// <param name="errorMessage">The error message.</param>
		/// <param name="lockerManager">Environment specific locker manager.</param>
		/// <returns>Returns true if package element check was successean otherwise false.</returns>
		public bool TryGetIsPackageElementHasForeignLock(string packageName, string elementName,
				PackageStorageObjectType type, out bool hasForeignLock, out string errorMessage,
				ILockerManager lockerManager = null) {
			hasForeignLock = false;
			errorMessage = null;
			try {
				PackageElementLocker locker = GetPackageElementLocker(type);
				// Every failure below becomes a false result with a message, so this method never
				// throws to the caller.
				hasForeignLock = locker.GetIsPackageElementHasForeignLock(packageName, elementName, type);
			} catch (DirectoryNotFoundException) {
				errorMessage = new LocalizableString("Norlelia.WebApp",
					"WorkspaceExplorerModule.Message.WorkingCopyPathDirectoryNotFound");
				return false;
			} catch (SourceControlOperationIllegalUrlException exception) {
				errorMessage = exception.Message;
				return false;
			} catch (SourceControlSecurityException) {
				errorMessage = new LocalizableString("Norlelia.WebApp",
					"WorkspaceExplorerModule.Message.SvnProcessWasBroken");
				return false;
			} catch (SecurityException) {
				errorMessage = new LocalizableString("Norlelia.WebApp",
					"WorkspaceExplorerModule.Message.SvnProcessWasBroken");
				return false;
			} catch (PackageDBStorageSqlScriptException schemaException) {
				errorMessage = string.Format(
					new LocalizableString(
						"Norlelia.WebApp", "WorkspaceExplorerModule.Error.ErrorInSqlScript.Message"),
						schemaException.SqlScriptName) + schemaException.Message;
				return false;
			} catch (SourceControlOutOfDateException outOfDateException) {
				errorMessage = string.Format(
					new LocalizableString("Norlelia.WebApp",
					"WorkspaceExplorerModule.Message.SourceControlOperationException"), outOfDateException.Message);
				return false;
			} catch (SourceControlOperationException sourceControlOperationException) {
				errorMessage = string.Format(
					new LocalizableString(
					"Norlelia.WebApp", "WorkspaceExplorerModule.Message.SourceControlOperationException"),
						sourceControlOperationException.Message);
				return false;
			} catch (IOException ioe) {
				errorMessage = string.Format(new LocalizableString(
					"Norlelia.WebApp", "WorkspaceExplorerModule.Error.CannotAccessFile.Message"), ioe.Message);
				return false;
			} catch (SvnLockException svnLockException) {
				errorMessage = string.Format(new Common.LocalizableString("Norlelia.Core", "SvnLockMessage.ItemIsLocked"),
					svnLockException.SchemaName, svnLockException.UserName);
				return false;
			} catch (Exception exception) {
				errorMessage = exception.Message;
				return false;
			}
			return true;
		}
		#endregion
	}

	#endregion
}
