/*
 * Reads localizable resource rows from SysLocalizableValue, joined with their package and schema
 * and limited to the current workspace, and passes each one to a caller-supplied delegate. Both
 * public reads follow the same path. They start from CreateBaseSelect, narrow it with
 * AddSelectFilters, and may wrap it in CreateOrderedByPackageResourcesSelect to sort rows by
 * package depth. The query executor then runs it and hands the reader to ReadResources.
 * ReadResources keeps only the first row for each schema, key and culture, so the sort decides
 * which package's value wins.
 */
namespace Norlelia.Core.ResourceProviders {
	#region Imports

	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;

	#endregion

	/// <summary>
	/// Contract for two reads: resources merged along the package hierarchy, or resources taken
	/// directly from the packages of given schemas.
	/// </summary>
	interface IHierarchySchemaResourceReader
	{
		/// <summary>
		/// Запрашивает ресурсы разных схем, полученные путём перекрытия ресурсов для указанной схемы ресурсами
		/// указанных схем-предков.
		/// Результат будет состоять сначала из полного списка ресурсов схемы из последнего пакета иерархии пакетов, затем 
		/// присоединяются ресурсы из предпоследнего пакета и т. д. до первого схемы ресурсов в иерархии.
		/// Повторяющиеся ресурсы одной схемы с тем же именем и культурой пропускаются.
		/// </summary>
		/// <param name="resourceFilters">Фильтры ресурсов, которые необходимо прочитать.</param>
		/// <param name="resourceDataAction">Делегат, который будет вызываться для каждого ресурса</param>
		void ReadHierarchycalResources(ResourceFilters resourceFilters, Action<ResourceData> resourceDataAction);

		/// <summary>
		/// Запрашивает ресурсы в пакетах указанных схем.
		/// </summary>
		/// <param name="schemaHierarchyIds">Идентификаторы схем для фильтрации пакетов с ресурсами.</param>
		/// <param name="includeResourcesFromPackageId">Идентификатор пакета для получения ресурсов из него вне зависимости от фильтра schemaHierarchyIds.</param>
		/// <param name="resourceDataAction">Делегат, который будет вызываться для каждого ресурса</param>
		void ReadPlainResources(IEnumerable<Guid> schemaHierarchyIds, Guid includeResourcesFromPackageId, Action<ResourceData> resourceDataAction);
	}

	class HierarchySchemaResourceReader : IHierarchySchemaResourceReader
	{

		private readonly IAppInfo _appInfo;
		private readonly IQueryExecutor _queryExecutor;

		/// <summary>
		/// Both dependencies are required. The workspace id is read from appInfo each time a base
		/// select is built, not here.
		/// </summary>
		public HierarchySchemaResourceReader(IQueryExecutor queryExecutor, IAppInfo appInfo) {
			ValidateUtilities.CheckArgumentNull(queryExecutor, "queryExecutor");
			ValidateUtilities.CheckArgumentNull(appInfo, "appInfo");
			_queryExecutor = queryExecutor;
			_appInfo = appInfo;
		}

		/// <summary>
		/// Aliases used when building the base select and the ordered select, and again when
		/// ReadResources reads columns by name, so a renamed alias must match in all three places.
		/// </summary>
		private const string SchemaIdColumn = "SchemaId";
		private const string SchemaUIdColumn = "SchemaUId";
		private const string SchemaNameColumn = "SchemaName";
		private const string PackageNameColumn = "PackageName";
		private const string PackageIdColumn = "PackageId";
		private const string CultureIdColumn = "CultureId";
		private const string ModifiedOnColumn = "ModifiedOn";
		private const string KeyColumn = "Key";
		private const string ValueColumn = "Value";
		private const string ResourceTypeColumn = "ResourceType";
		private const string ImageDataColumn = "ImageData";

		/// <summary>
		/// Buffers every kept row first and only then calls resourceDataAction, so the delegate
		/// runs after the whole result has been read, in result order. A row is skipped when an
		/// earlier row has the same Key, CultureId and SchemaId; the same key in another schema or
		/// culture is kept. Example: two rows for schema S, key Caption and culture C arrive from
		/// packages with PackageLevel 3 and then 1, and only the level 3 row is passed on.
		/// </summary>
		private void ReadResources(IDataReader dataReader, Action<ResourceData> resourceDataAction) {
			var resources = new List<ResourceData>();
			while (dataReader.Read()) {
				var resourceKey = dataReader.GetColumnValue<string>(KeyColumn);
				var cultureId = dataReader.GetColumnValue<Guid>(CultureIdColumn);
				var schemaId = dataReader.GetColumnValue<Guid>(SchemaIdColumn);
				// Only the three columns that make up the duplicate key are read before this
				// check; the remaining columns are read only for rows that are kept.
				bool isExist = resources.Exists(resource => resource.ResourceName == resourceKey 
					&& resource.CultureId == cultureId 
					&& resource.SchemaId == schemaId);
				if (isExist) {
					// Пропускаем ресурс, так как он уже есть в коллекции.
					continue;
				}

				var schemaUId = dataReader.GetColumnValue<Guid>(SchemaUIdColumn);
				var schemaName = dataReader.GetColumnValue<string>(SchemaNameColumn);
				var packageName = dataReader.GetColumnValue<string>(PackageNameColumn);
				var value = dataReader.GetColumnValue<string>(ValueColumn);
				var modifiedOn = dataReader.GetColumnValue<DateTime>(ModifiedOnColumn);
				var packageId = dataReader.GetColumnValue<Guid>(PackageIdColumn);
				var resourceType = dataReader.GetColumnValue<LocalizableResourceType>(ResourceTypeColumn);
				var imageData = dataReader.GetColumnValue<byte[]>(ImageDataColumn);
				var resourceData = new ResourceData {
					SchemaId = schemaId,
					SchemaUId = schemaUId,
					SchemaName = schemaName,
					PackageName = packageName,
					PackageId = packageId,
					CultureId = cultureId,
					ModifiedOn = modifiedOn,
					ResourceName = resourceKey,
					Value = value,
					ResourceType = resourceType,
					ImageData = imageData
				};
				resources.Add(resourceData);
			}
			resources.ForEach(resourceDataAction);
		}
		

		/// <summary>
		/// Each filter that is set adds one AND condition, and unset filters add nothing.
		/// ModifiedFrom counts as set only when it is above DateTime.MinValue, and ResourceType
		/// only when it has a value. resourceFilters itself is dereferenced without a null check.
		/// </summary>
		private void AddSelectFilters(Select select, ResourceFilters resourceFilters) {
			var schemaName = resourceFilters.SchemaName;
			if (schemaName.IsNotNullOrEmpty()) {
				select
					.And("SysSchema", "Name")
					.IsEqual(Column.Parameter(schemaName));
			}
			var resourceKey = resourceFilters.ResourceName;
			if (resourceKey.IsNotNullOrEmpty()) {
				select
					.And("LocalizableValue", KeyColumn)
					.IsEqual(Column.Parameter(resourceKey));
			}
			var modifiedFrom = resourceFilters.ModifiedFrom;
			if (modifiedFrom > DateTime.MinValue) {
				select
					.And("LocalizableValue", ModifiedOnColumn)
					.IsGreaterOrEqual(Column.Parameter(modifiedFrom));
			}
			var resourceType = resourceFilters.ResourceType;
			if (resourceType != null) {
				select
					.And("LocalizableValue", ResourceTypeColumn)
					.IsEqual(Column.Parameter(resourceType.Value));
			}
			var schemaIds = resourceFilters.SchemaIds;
			if (schemaIds.IsNullOrEmpty()) {
				return;
			}
			// A single schema id becomes an equality test and several become an IN list. SchemaIds
			// is enumerated more than once here.
			if (schemaIds.Count() == 1) {
				var schemaId = schemaIds.First();
				select
					.And("LocalizableValue", "SysSchemaId")
					.IsEqual(Column.Parameter(schemaId));
			} else {
				select
					.And("LocalizableValue", "SysSchemaId")
					.In(Column.Parameters(schemaIds));
			}
		}

		/// <summary>
		/// Rows come only from packages whose SysWorkspaceId equals the current workspace id.
		/// Because both joins are inner joins, values without a matching package or schema row are
		/// dropped.
		/// </summary>
		private Select CreateBaseSelect() {
			var workspaceIdColumn = Column.Parameter(_appInfo.WorkspaceId);
			var resourceSelect = new Select()
				.Column("LocalizableValue", "SysSchemaId").As(SchemaIdColumn)
				.Column("SysSchema", "UId").As(SchemaUIdColumn)
				.Column("SysSchema", "Name").As(SchemaNameColumn)
				.Column("SysPackage", "Name").As(PackageNameColumn)
				.Column("LocalizableValue", "SysPackageId").As(PackageIdColumn)
				.Column("LocalizableValue", "SysCultureId").As(CultureIdColumn)
				.Column("LocalizableValue", ModifiedOnColumn).As(ModifiedOnColumn)
				.Column("LocalizableValue", KeyColumn).As(KeyColumn)
				.Column("LocalizableValue", ValueColumn).As(ValueColumn)
				.Column("LocalizableValue", ResourceTypeColumn).As(ResourceTypeColumn)
				.Column("LocalizableValue", ImageDataColumn).As(ImageDataColumn)
				.From("SysLocalizableValue").WithHints(new NoLockHint()).As("LocalizableValue") as Select;
			resourceSelect.InnerJoin("SysPackage").WithHints(new NoLockHint()).On("SysPackage", "Id")
				.IsEqual("LocalizableValue", "SysPackageId")
				.InnerJoin("SysSchema").WithHints(new NoLockHint()).On("SysSchema", "Id")
				.IsEqual("LocalizableValue", "SysSchemaId")
				.Where("SysPackage", "SysWorkspaceId").IsEqual(workspaceIdColumn);
			return resourceSelect;
		}

		/// <summary>
		/// Wraps the filtered select as subquery ResourceSelect and adds PackageLevel, the maximum
		/// Level among SysPackageHierarchy rows whose BaseSysPackageId is the resource's package,
		/// plus the package's Position. Rows are sorted by PackageLevel descending, then Position
		/// descending, then package name ascending. ReadResources relies on this order when it
		/// keeps the first duplicate.
		/// </summary>
		private Select CreateOrderedByPackageResourcesSelect(Select baseResourceSelect) {
			var nolockHint = new NoLockHint();
			var maxPackageLevel = new Select()
				.Column(Func.Max("SysPackageHierarchy", "Level"))
				.From("SysPackageHierarchy").WithHints(nolockHint)
				.Where("SysPackageHierarchy", "BaseSysPackageId")
				.IsEqual("ResourceSelect", PackageIdColumn) as Select;
			var orderedByPackageResourceSelect = new Select()
				.Column("SysPackage", "Position").As("PackagePosition")
				.Column(maxPackageLevel).As("PackageLevel")
				.Column("ResourceSelect", SchemaIdColumn).As(SchemaIdColumn)
				.Column("ResourceSelect", SchemaUIdColumn).As(SchemaUIdColumn)
				.Column("ResourceSelect", SchemaNameColumn).As(SchemaNameColumn)
				.Column("ResourceSelect", PackageNameColumn).As(PackageNameColumn)
				.Column("ResourceSelect", PackageIdColumn).As(PackageIdColumn)
				.Column("ResourceSelect", CultureIdColumn).As(CultureIdColumn)
				.Column("ResourceSelect", ModifiedOnColumn).As(ModifiedOnColumn)
				.Column("ResourceSelect", KeyColumn).As(KeyColumn)
				.Column("ResourceSelect", ValueColumn).As(ValueColumn)
				.Column("ResourceSelect", ResourceTypeColumn).As(ResourceTypeColumn)
				.Column("ResourceSelect", ImageDataColumn).As(ImageDataColumn)
				.From(baseResourceSelect).WithHints(nolockHint).As("ResourceSelect") as Select;
			(orderedByPackageResourceSelect.InnerJoin("SysPackage").WithHints(nolockHint).On("SysPackage", "Id")
				.IsEqual("ResourceSelect", PackageIdColumn))
				.OrderByDesc("PackageLevel")
				.OrderByDesc("PackagePosition")
				.OrderByAsc(PackageNameColumn);
			return orderedByPackageResourceSelect;
		}

		/// <summary>
		/// The filter conditions refer to the LocalizableValue and SysSchema aliases, which exist
		/// only in the base select, so filters must be added before the select is wrapped.
		/// </summary>
		public void ReadHierarchycalResources(ResourceFilters resourceFilters, Action<ResourceData> resourceDataAction) {
			Select resourceSelect = CreateBaseSelect();
			AddSelectFilters(resourceSelect, resourceFilters);
			resourceSelect = CreateOrderedByPackageResourcesSelect(resourceSelect);
			_queryExecutor.ExecuteReader(resourceSelect, reader => {
				ReadResources(reader, resourceDataAction);
			});
		}

		/// <summary>
		/// Returns without querying and without calling the delegate when schemaHierarchyIds is
		/// empty. Rows must come from a package that owns one of the schemas, or from the extra
		/// package when one is given. They must also belong to one of the given schemas, because
		/// AddSelectFilters adds that condition through SchemaIds.
		/// </summary>
		public void ReadPlainResources(IEnumerable<Guid> schemaHierarchyIds, Guid includeResourcesFromPackageId, Action<ResourceData> resourceDataAction) {
			ValidateUtilities.CheckArgumentNull(schemaHierarchyIds, "schemaHierarchyIds");
			ValidateUtilities.CheckArgumentNull(resourceDataAction, "resourceDataAction");
			if (schemaHierarchyIds.IsEmpty()) {
				return;
			}
			var resourceFilters = new ResourceFilters {
				SchemaIds = schemaHierarchyIds
			};
			// Subquery yielding the SysPackageId of each given schema row; it limits which
			// packages resources may come from.
			var packageIdsForSelectedSchemaIds = new Select().Column("SysPackageId").From("SysSchema")
				.WithHints(new NoLockHint())
				.Where("Id").In(Column.Parameters(schemaHierarchyIds)) as Select;
			if (includeResourcesFromPackageId.IsNotEmpty()) {
				Query includePackageIdSelect = new Select()
					.Column("Id").From("SysPackage")
					.Where("SysPackage","Id").IsEqual(Column.Parameter(includeResourcesFromPackageId));
				packageIdsForSelectedSchemaIds.Union(includePackageIdSelect);
			}

			Select resourceSelect = CreateBaseSelect();
			resourceSelect.And("LocalizableValue", "SysPackageId").In(packageIdsForSelectedSchemaIds);
			AddSelectFilters(resourceSelect, resourceFilters);
			// With only one schema id no package sort is added, so which duplicate ReadResources
			// keeps follows the row order the database returns.
			if (schemaHierarchyIds.Count() > 1) {
				resourceSelect = CreateOrderedByPackageResourcesSelect(resourceSelect);
			}
			_queryExecutor.ExecuteReader(resourceSelect, reader => { ReadResources(reader, resourceDataAction); });
		}
	}

}
