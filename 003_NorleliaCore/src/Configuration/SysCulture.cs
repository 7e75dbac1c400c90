/*
 * Defines the SysCulture lookup schema, which adds a Boolean Active column, and the entity that
 * reads culture rows. One query loads all rows into the application cache as a list of
 * AppCultureInfo. Two derived views, a CultureInfo list and an id-to-name dictionary, are cached
 * under their own keys. Successful inserts, updates and deletes through the entity remove all
 * three keys, so the next read queries the table again.
 */
namespace Norlelia.Core.Configuration
{

	using System;
	using System.Collections.Generic;

	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Store;
	using Norlelia.Common.Culture;
	using System.Globalization;
	using System.Data;

	#region Class: SysCultureSchema

	/// <exclude/>
	public class SysCultureSchema : SysBaseLookupSchema
	{

		#region Constructors: Public

		public SysCultureSchema(Norlelia.Core.Entities.EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysCultureSchema(SysCultureSchema source)
			: base(source) {
		}

		public SysCultureSchema(SysCultureSchema source, bool isShallowClone)
			: base(source, isShallowClone) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new Guid("FFC193E1-04BC-472B-BDC0-3333D1DF84E4");
			Name = "SysCulture";
			ParentSchemaUId = new Guid("dd293514-679a-43a5-b682-34f087af1178");
			DBInheritanceType = EntitySchemaDBInheritanceType.IndependentTable;
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			Columns.Add(CreateActiveColumn());
		}

		/// <summary>
		/// Virtual so a derived schema can supply its own column; it reads UId at call time, so the
		/// column carries whatever UId the schema holds when columns are initialized.
		/// </summary>
		protected virtual EntitySchemaColumn CreateActiveColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Boolean")) {
				UId = new Guid("{88A9958C-6878-4ADB-B534-D894DDA3C7E8}"),
				Name = "Active",
				CreatedInSchemaUId = UId,
				ModifiedInSchemaUId = UId,
				CreatedInPackageId = Constants.BasePackageId
			};
		}

		#endregion

		/// <summary>
		/// Entities built from this schema are SysCulture instances.
		/// </summary>
		public override Entity CreateEntity(UserConnection userConnection) {
			return new SysCulture(userConnection);
		}

		#region Methods: Public

		public override object Clone() {
			return new SysCultureSchema(this);
		}

		public override EntitySchema CloneShallow() {
			return new SysCultureSchema(this, true);
		}

		#endregion

	}

	#endregion

	/// <exclude/>
	public class SysCulture : SysBaseLookup
	{
		/// <summary>
		/// All three cache keys are removed together in ResetSysCulturesCache.
		/// </summary>
		private const string SysCulturesCacheKey = "SysCultures";
		internal const string SysCultureEntitiesCacheKey = "SysCultureEntities";
		internal const string AppCulturesInfoCacheKey = "AppCulturesInfo";
		private IQueryExecutor _queryExecutor;

		public SysCulture(UserConnection userConnection)
			: base(userConnection)
		{
			SchemaName = "SysCulture";
		}

		public SysCulture(SysCulture source)
			: base(source)
		{
		}

		internal IQueryExecutor QueryExecutor {
			// Created on first use from the entity's UserConnection; assigning a value replaces it
			// for later queries.
			get => _queryExecutor ?? (_queryExecutor = new QueryExecutor(UserConnection));
			set => _queryExecutor = value;
		}

		/// <summary>
		/// Static callers always ask for active cultures only, though
		/// GlobalAppSettings.UseInactiveCultures can still widen the result.
		/// </summary>
		private static IEnumerable<AppCultureInfo> GetAppCulturesInfo(UserConnection userConnection) {
			IEnumerable<AppCultureInfo> appCulturesInfo;
			const bool useInactiveCultures = false;
			SysCulture sysCulture = new SysCulture(userConnection);
			appCulturesInfo = sysCulture.GetAppCulturesInfo(useInactiveCultures);
			return appCulturesInfo;
		}

		internal IEnumerable<AppCultureInfo> GetAppCulturesInfo(bool useInactiveCultures = false) {
			// The cached list holds every row, active or not; the Active filter is applied on each
			// call instead.
			IEnumerable<AppCultureInfo> appCulturesInfo =
				UserConnection.ApplicationCache[AppCulturesInfoCacheKey] as IEnumerable<AppCultureInfo>;
			if (appCulturesInfo == null) {
				var appCultures = new List<AppCultureInfo>();
				var select = new Select()
					.Column("Id").Column("Name").Column("Active")
					.From("SysCulture") as Select;
				select.InitializeParameters();
				QueryExecutor.ExecuteReader(select, (IDataReader dataReader) => {
					while (dataReader.Read()) {
						Guid id = dataReader.GetColumnValue<Guid>("Id");
						string cultureName = dataReader.GetColumnValue<string>("Name");
						bool active = dataReader.GetColumnValue<bool>("Active");
						// CultureInfo.GetCultureInfo throws for a name .NET does not recognize,
						// and then nothing is stored in the cache.
						var culture = new AppCultureInfo(CultureInfo.GetCultureInfo(cultureName)) { Id = id, Active = active };
						appCultures.Add(culture);
					}
				});
				((IBaseStore)UserConnection.ApplicationCache)[AppCulturesInfoCacheKey] = appCulturesInfo = appCultures;
			}
			// Example: rows en-US (active) and de-DE (inactive) yield only en-US unless the
			// argument or the global setting is true, in which case both are returned.
			return useInactiveCultures || GlobalAppSettings.UseInactiveCultures
				? appCulturesInfo
				: appCulturesInfo.Where(appCultureInfo => appCultureInfo.Active);
		}

		public static IList<CultureInfo> GetCultures(UserConnection userConnection) {
			IList<CultureInfo> sysCultures = null;
			var cache = userConnection.ApplicationCache;
			var cacheItemName = SysCulturesCacheKey;
			var cultureObj = cache[cacheItemName];
			// An entry of another type falls through and is overwritten with a rebuilt list.
			if (cultureObj != null) {
				sysCultures = cultureObj as IList<CultureInfo>;
				if (sysCultures != null) {
					return sysCultures;
				}
			}
			// The list reflects the inactive-culture setting in effect when it was built and stays
			// that way until the cache is reset.
			sysCultures = GetAppCulturesInfo(userConnection)
				.Select(appCultureInfo => appCultureInfo.CultureInfo).ToList();
			((IBaseStore)cache)[cacheItemName] = sysCultures;
			return sysCultures;
		}

		public static Dictionary<Guid, string> GetSysCultures(UserConnection userConnection) {
			Dictionary<Guid, string> sysCultures = null;
			var cache = userConnection.ApplicationCache;
			var cacheItemName = SysCultureEntitiesCacheKey;
			var cultureObj = cache[cacheItemName];
			if (cultureObj != null) {
				sysCultures = cultureObj as Dictionary<Guid, string>;
				if (sysCultures != null) {
					return sysCultures;
				}
			}
			// Maps each row's Id to the .NET culture name; ToDictionary throws if an Id repeats.
			sysCultures = GetAppCulturesInfo(userConnection)
				.ToDictionary(appCultureInfo => appCultureInfo.Id, appCultureInfo => appCultureInfo.CultureInfo.Name);
			((IBaseStore)cache)[cacheItemName] = sysCultures;
			return sysCultures;
		}

		public static void ResetSysCulturesCache(UserConnection userConnection) {
			userConnection.ApplicationCache.Remove(SysCulturesCacheKey);
			userConnection.ApplicationCache.Remove(SysCultureEntitiesCacheKey);
			userConnection.ApplicationCache.Remove(AppCulturesInfoCacheKey);
			// Runs only after all three keys have been removed.
			userConnection.AppConnection.InitializeCulture();
		}

		#region Methods: Public

		public override object Clone() {
			return new SysCulture(this);
		}

		public override bool InsertToDB(bool skipLookupColumnValues = false, bool validateRequired = true) {
			bool result = base.InsertToDB(skipLookupColumnValues, validateRequired);
			// The cache is reset only when the base call reports success; the same pattern applies
			// to update and delete below.
			if (result) {
				ResetSysCulturesCache(UserConnection);
			}
			return result;
		}

		public override bool UpdateInDB(bool validateRequired = true) {
			bool result = base.UpdateInDB(validateRequired);
			if (result) {
				ResetSysCulturesCache(UserConnection);
			}
			return result;
		}

		public override bool Delete(object keyValue) {
			bool result = base.Delete(keyValue);
			if (result) {
				ResetSysCulturesCache(UserConnection);
			}
			return result;
		}

		#endregion

	}

}
