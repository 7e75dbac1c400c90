namespace Norlelia.Core
{

	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Globalization;
	using System.Linq;

	using Norlelia.Common;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Configuration;

	/// <summary>
	/// Generate unique schema names.
	/// </summary>
	internal class SchemaUniqueNameGenerator : ISchemaUniqueNameGenerator
	{

		#region Fields: Private

		private readonly SystemUserConnection _userConnection;
		private readonly IQueryExecutor _queryExecutor;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes new instance of the unique name generator.
		/// </summary>
		/// <param name="queryExecutor">System query executor.</param>
		/// <param name="userConnection">Administrator connection to database.</param>
		public SchemaUniqueNameGenerator(SystemUserConnection userConnection, ISystemQueryExecutor queryExecutor) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			ValidateUtilities.CheckArgumentNull(queryExecutor, "queryExecutor");

			_userConnection = userConnection;
			_queryExecutor = queryExecutor;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Tries suffixes 1, 2, 3 and so on until the result is absent from the existing list. For
		/// example, with prefix "Process" and "Process1" already taken, "{0}{1}" yields "Process2".
		/// The search starts at 1, so the bare prefix is never returned. The check is ordinal and
		/// case-sensitive, and the list is read once, so another writer can take the same name
		/// before it is saved.
		/// </summary>
		private static string CreateUniqueItem(string prefix, string managerName, Guid workspaceId,
				Func<string, Guid, List<string>> getExistingItems, string format) {
			ValidateUtilities.CheckArgumentNullOrEmpty(prefix, "prefix");
			ValidateUtilities.CheckArgumentNullOrEmpty(managerName, "managerName");
			ValidateUtilities.CheckArgumentEmpty(workspaceId, "workspaceId");
			var existingItems = getExistingItems(managerName, workspaceId);
			var offset = 0;
			string itemName;
			do {
				offset++;
				// The invariant culture keeps the number free of culture-specific digits or
				// separators.
				itemName = string.Format(format, prefix, offset.ToString(CultureInfo.InvariantCulture));
			} while (existingItems.Contains(itemName, StringComparer.Ordinal));
			return itemName;
		}

		private List<string> GetExistingSchemaCaptions(string managerName, Guid workspaceId) {
			Select selectQuery = CreateSchemaCaptionsQuery(managerName, workspaceId)
				.GetSelectQuery(_userConnection);
			using (DBExecutor dbExecutor = _userConnection.EnsureDBConnection()) {
				using (IDataReader reader = selectQuery.ExecuteReader(dbExecutor)) {
					return new List<string>(reader.GetAllColumnValues<string>("Caption"));
				}
			}
		}

		/// <summary>
		/// Captions are localized, so uniqueness is checked against captions in the current culture
		/// only. Admin rights are off, so only schemas visible to the system connection's user are
		/// counted.
		/// </summary>
		private EntitySchemaQuery CreateSchemaCaptionsQuery(string managerName, Guid workspaceId) {
			var query = new EntitySchemaQuery(_userConnection.SystemEntitySchemaManager, "SysSchema") {
				UseAdminRights = false,
				UseLocalization = true
			};
			SetQueryLocalization(query);
			query.AddColumn("Caption");
			IEntitySchemaQueryFilterItem managerFilter = query.CreateFilterWithParameters(
				FilterComparisonType.Equal, "ManagerName", managerName);
			IEntitySchemaQueryFilterItem workspaceFilter = query.CreateFilterWithParameters(
				FilterComparisonType.Equal, "SysPackage.SysWorkspace.Id", workspaceId);
			query.Filters.Add(managerFilter);
			query.Filters.Add(workspaceFilter);
			return query;
		}

		private void SetQueryLocalization(EntitySchemaQuery query) {
			CultureInfo currentCulture = GeneralResourceStorage.CurrentCulture;
			Dictionary<Guid, string> sysCultures = SysCulture.GetSysCultures(_userConnection);
			string currentCultureName = currentCulture.Name;
			// If the current culture is not among the system cultures, Find returns a default pair
			// with an empty key. No localization culture is set then, and the query keeps its
			// default culture.
			KeyValuePair<Guid, string> culture = sysCultures.Find(val => val.Value == currentCultureName);
			Guid sysCultureId = culture.Key;
			if (sysCultureId.IsNotEmpty()) {
				query.SetLocalizationCultureId(sysCultureId);
			}
		}

		private List<string> GetExistingSchemaNames(string managerName, Guid workspaceId) {
			var schemaNames = new List<string>();
			// Names are read without localization, because schema names are not culture-dependent,
			// unlike captions.
			Select selectQuery =
				new Select()
					.Column("SysSchema", "Name")
					.From("SysSchema")
					.InnerJoin("SysPackage")
					.On("SysPackage", "Id").IsEqual("SysSchema", "SysPackageId")
					.Where("SysSchema", "ManagerName").IsEqual(Column.Parameter(managerName))
					.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(workspaceId)) as Select;

			_queryExecutor.ExecuteReader(selectQuery, reader => {
				IEnumerable<string> names = reader.GetAllColumnValues<string>("Name");
				schemaNames.AddRange(names);
			});

			return schemaNames;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Creates unique caption.
		/// </summary>
		/// <param name="prefix">Prefix of caption.</param>
		/// <param name="managerName">Manager name, for which caption should be unique.
		/// Try to create unique caption for process, if process with such caption already exists.</param>
		/// <param name="workspaceId">Id of workspace, in which caption should be unique.</param>
		/// <returns>Unique caption.</returns>
		public string CreateCaption(string prefix, string managerName, Guid workspaceId) {
			// Captions get a space before the number, e.g. "Process 1". Names get none, e.g.
			// "Process1".
			return CreateUniqueItem(
				prefix, managerName, workspaceId, GetExistingSchemaCaptions, "{0} {1}");
		}

		/// <summary>
		/// Creates unique schema name.
		/// </summary>
		/// <param name="prefix">Prefix of schema name.</param>
		/// <param name="managerName">Manager name, for which name should be unique.
		/// Try to create schema for process, if schema with such name already exists.</param>
		/// <param name="workspaceId">Id of workspace, in which name should be unique.</param>
		/// <returns>Unique schema name.</returns>
		public string CreateName(string prefix, string managerName, Guid workspaceId) {
			return CreateUniqueItem(
				prefix, managerName, workspaceId, GetExistingSchemaNames, "{0}{1}");
		}

		#endregion
	}
}
