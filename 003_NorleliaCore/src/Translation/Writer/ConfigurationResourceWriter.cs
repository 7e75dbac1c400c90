/*
 * Parses a key into a schema name and resource key and reads every stored value of that key in the
 * current workspace's packages. It then either overwrites the rows of the requested culture or
 * adds new rows, and records the schema name for the later reload. Reads and writes go through the
 * injected query executor. When nothing matches, the failure comes back in the returned result
 * instead of being thrown.
 */
using Norlelia.Common;
using Norlelia.Core.DB;
using Norlelia.Core.SchemaResource;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Norlelia.Core.Translation.Writer {

	#region Class: ConfigurationResourceWriter
	/// <summary>
	/// Writes a translation of a schema resource (SysLocalizableValue) of the current workspace. The value of a
	/// culture the resource already has is replaced; for a new culture a row is added beside the existing rows of
	/// the resource. The resources of the written schemas are reloaded on <see cref="Actualize"/>.
	/// </summary>
	internal class ConfigurationResourceWriter : IResourceWriter {

		#region Constants: Private

		private const string TableName = "SysLocalizableValue";
		private const string ResourceManagerName = "Norlelia.Core";

		#endregion

		#region Fields: Private

		private readonly UserConnection _userConnection;
		private readonly IQueryExecutor _queryExecutor;
		private readonly IConfigurationKeyParser _keyParser;
		private readonly ISchemaResourceInvalidator _schemaResourceInvalidator;
		/// <summary>
		/// Set semantics collapse repeated writes to one schema into a single entry for the next
		/// Actualize.
		/// </summary>
		private readonly HashSet<string> _changedSchemaNames = new HashSet<string>();

		#endregion

		#region Constructors: Internal

		internal ConfigurationResourceWriter(UserConnection userConnection, IQueryExecutor queryExecutor,
				IConfigurationKeyParser keyParser, ISchemaResourceInvalidator schemaResourceInvalidator) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			ValidateUtilities.CheckArgumentNull(queryExecutor, "queryExecutor");
			ValidateUtilities.CheckArgumentNull(keyParser, "keyParser");
			ValidateUtilities.CheckArgumentNull(schemaResourceInvalidator, "schemaResourceInvalidator");
			_userConnection = userConnection;
			_queryExecutor = queryExecutor;
			_keyParser = keyParser;
			_schemaResourceInvalidator = schemaResourceInvalidator;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// The joins through SysSchema and SysPackage confine the match to the current workspace.
		/// Several rows can come back, one per culture and per schema record with this name: a
		/// schema name present in two packages yields two SysSchemaId values.
		/// </summary>
		private Select CreateResourceSelect(string schemaName, string resourceKey) {
			return new Select(_userConnection)
					.Column(TableName, "Id").As("Id")
					.Column(TableName, "SysSchemaId").As("SysSchemaId")
					.Column(TableName, "SysPackageId").As("SysPackageId")
					.Column(TableName, "SysCultureId").As("SysCultureId")
				.From(TableName)
					.InnerJoin("SysSchema").On("SysSchema", "Id").IsEqual(TableName, "SysSchemaId")
					.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual("SysSchema", "SysPackageId")
				.Where("SysSchema", "Name").IsEqual(Column.Parameter(schemaName))
					.And(TableName, "Key").IsEqual(Column.Parameter(resourceKey))
					.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(_userConnection.AppConnection.WorkspaceId))
				as Select;
		}

		/// <summary>
		/// The list is filled completely inside the reader callback, so all matching rows are known
		/// before any update or insert runs.
		/// </summary>
		private List<ResourceRow> ReadResourceRows(string schemaName, string resourceKey) {
			var rows = new List<ResourceRow>();
			_queryExecutor.ExecuteReader(CreateResourceSelect(schemaName, resourceKey), reader => {
				while (reader.Read()) {
					rows.Add(new ResourceRow {
						Id = DBUtilities.GetColumnValue<Guid>(reader, "Id"),
						SchemaId = DBUtilities.GetColumnValue<Guid>(reader, "SysSchemaId"),
						PackageId = DBUtilities.GetColumnValue<Guid>(reader, "SysPackageId"),
						CultureId = DBUtilities.GetColumnValue<Guid>(reader, "SysCultureId")
					});
				}
			});
			return rows;
		}

		/// <summary>
		/// Along with the value, this marks the row IsChanged and refreshes ModifiedOn.
		/// </summary>
		private void UpdateValue(Guid id, string value) {
			var update = new Update(_userConnection, TableName)
					.Set("Value", Column.Parameter(value))
					.Set("ModifiedOn", Column.Parameter(DateTime.UtcNow))
					.Set("IsChanged", Column.Parameter(true))
				.Where("Id").IsEqual(Column.Parameter(id)) as Update;
			_queryExecutor.Execute(update);
		}

		/// <summary>
		/// The new row takes its package and schema from an existing row of the same resource, so
		/// it lands in that row's package. It is always stored as a string resource.
		/// </summary>
		private void InsertValue(ResourceRow source, string resourceKey, string value, Guid cultureId) {
			DateTime utcNow = DateTime.UtcNow;
			var insert = new Insert(_userConnection)
				.Into(TableName)
				.Set("Id", Column.Parameter(Guid.NewGuid()))
				.Set("CreatedOn", Column.Parameter(utcNow))
				.Set("ModifiedOn", Column.Parameter(utcNow))
				.Set("SysPackageId", Column.Parameter(source.PackageId))
				.Set("SysSchemaId", Column.Parameter(source.SchemaId))
				.Set("SysCultureId", Column.Parameter(cultureId))
				.Set("Key", Column.Parameter(resourceKey))
				.Set("Value", Column.Parameter(value))
				.Set("IsChanged", Column.Parameter(true))
				.Set("ResourceType", Column.Parameter((int)LocalizableResourceType.String));
			_queryExecutor.Execute(insert);
		}

		#endregion

		#region Methods: Public

		public IActionResult WriteLocalizableValue(string key, string value, Guid cultureId) {
			ValidateUtilities.CheckArgumentNullOrEmpty(key, "key");
			ValidateUtilities.CheckArgumentNull(value, "value");
			ValidateUtilities.CheckArgumentEmpty(cultureId, "cultureId");
			IConfigurationResourceInfo resourceInfo = _keyParser.ParseConfigurationKey(key);
			List<ResourceRow> rows = ReadResourceRows(resourceInfo.SchemaName, resourceInfo.ResourceKey);
			// An unknown key yields a failure result, not an exception, and nothing is marked for
			// reload.
			if (rows.Count == 0) {
				string message = string.Format(new LocalizableString(ResourceManagerName,
					"Translation.Exception.ResourceNotFound"), key);
				return ActionResult.CreateFailureResult(message);
			}
			List<ResourceRow> cultureRows = rows.Where(row => row.CultureId == cultureId).ToList();
			// Example: rows exist for schema A in cultures en and de, and for schema B in en.
			// Writing de updates only A's de row. Writing fr inserts two rows, one copying A's row
			// and one copying B's, because grouping by SchemaId keeps one source row per schema.
			if (cultureRows.Count > 0) {
				cultureRows.ForEach(row => UpdateValue(row.Id, value));
			} else {
				foreach (ResourceRow row in rows.GroupBy(item => item.SchemaId).Select(group => group.First())) {
					InsertValue(row, resourceInfo.ResourceKey, value, cultureId);
				}
			}
			// Recorded only after a successful write, so Actualize reloads just the schemas
			// actually touched.
			_changedSchemaNames.Add(resourceInfo.SchemaName);
			return ActionResult.CreateSuccessResult();
		}

		/// <summary>
		/// Reloads the resources of the schemas written since the last call.
		/// </summary>
		public void Actualize() {
			if (_changedSchemaNames.Count == 0) {
				return;
			}
			// A copy of the names is handed over before clearing. If Invalidate throws, the set is
			// kept and the next call tries the same schemas again.
			_schemaResourceInvalidator.Invalidate(_changedSchemaNames.ToList());
			_changedSchemaNames.Clear();
		}

		#endregion

		#region Class: ResourceRow

		private class ResourceRow
		{
			public Guid Id { get; set; }
			public Guid SchemaId { get; set; }
			public Guid PackageId { get; set; }
			public Guid CultureId { get; set; }
		}

		#endregion

	}
	#endregion

}
