namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using Norlelia.Common;
	using Norlelia.Core.DB;

	#region Class: SysUserPropertyHelper

	/// <summary>
	/// Reads and writes the user properties of schema manager items: name/value rows of "SysSchemaUserProperty"
	/// that belong to the "SysSchema" record of the item.
	/// </summary>
	public class SysUserPropertyHelper : ISysUserPropertyHelper
	{

		#region Constants: Private

		private const string TableName = "SysSchemaUserProperty";

		#endregion

		#region Constructors: Public

		public SysUserPropertyHelper(UserConnection userConnection) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			UserConnection = userConnection;
		}

		#endregion

		#region Properties: Public

		public UserConnection UserConnection { get; }

		#endregion

		#region Methods: Private

		private Guid GetPropertyId(Guid sysSchemaId, string propertyName) {
			var select = (Select)new Select(UserConnection)
				.Column("Id")
				.From(TableName)
				.Where("SysSchemaId").IsEqual(Column.Parameter(sysSchemaId))
				.And("Name").IsEqual(Column.Parameter(propertyName));
			return select.ExecuteScalar<Guid>();
		}

		private void SaveProperty(ISchemaManagerItem managerItem, string propertyName, string propertyValue) {
			ValidateUtilities.CheckArgumentNull(managerItem, "managerItem");
			ValidateUtilities.CheckArgumentNullOrEmpty(propertyName, "propertyName");
			Guid propertyId = GetPropertyId(managerItem.Id, propertyName);
			DateTime now = DateTime.UtcNow;
			if (propertyId != Guid.Empty) {
				new Update(UserConnection, TableName)
					.Set("Value", Column.Parameter(propertyValue ?? string.Empty))
					.Set("ModifiedOn", Column.Parameter(now))
					.Where("Id").IsEqual(Column.Parameter(propertyId))
					.Execute();
				return;
			}
			new Insert(UserConnection).Into(TableName)
				.Set("Id", Column.Parameter(Guid.NewGuid()))
				.Set("SysSchemaId", Column.Parameter(managerItem.Id))
				.Set("Name", Column.Parameter(propertyName))
				.Set("Value", Column.Parameter(propertyValue ?? string.Empty))
				.Set("CreatedOn", Column.Parameter(now))
				.Set("ModifiedOn", Column.Parameter(now))
				.Execute();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the user properties of all schemas of the manager in the workspace, keyed by schema UId.
		/// </summary>
		public Dictionary<Guid, Dictionary<string, string>> GetProperties(string managerName, Guid workspaceId) {
			var select = (Select)new Select(UserConnection)
				.Column("SysSchema", "UId").As("SchemaUId")
				.Column(TableName, "Name").As("Name")
				.Column(TableName, "Value").As("Value")
				.From(TableName)
				.InnerJoin("SysSchema").On("SysSchema", "Id").IsEqual(TableName, "SysSchemaId")
				.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual("SysSchema", "SysPackageId")
				.Where("SysSchema", "ManagerName").IsEqual(Column.Parameter(managerName))
				.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(workspaceId));
			var result = new Dictionary<Guid, Dictionary<string, string>>();
			select.ExecuteReader(reader => {
				Guid schemaUId = reader.GetColumnValue<Guid>("SchemaUId");
				if (!result.TryGetValue(schemaUId, out Dictionary<string, string> properties)) {
					result[schemaUId] = properties = new Dictionary<string, string>();
				}
				properties[reader.GetColumnValue<string>("Name")] = reader.GetColumnValue<string>("Value");
			});
			return result;
		}

		/// <summary>
		/// Returns the user properties of the item by name; empty when it has none.
		/// </summary>
		public Dictionary<string, string> GetProperties(ISchemaManagerItem managerItem) {
			ValidateUtilities.CheckArgumentNull(managerItem, "managerItem");
			var select = (Select)new Select(UserConnection)
				.Column("Name")
				.Column("Value")
				.From(TableName)
				.Where("SysSchemaId").IsEqual(Column.Parameter(managerItem.Id));
			var result = new Dictionary<string, string>();
			select.ExecuteReader(reader =>
				result[reader.GetColumnValue<string>("Name")] = reader.GetColumnValue<string>("Value"));
			return result;
		}

		/// <summary>
		/// Returns the value of the user property; null when the item has no such property.
		/// </summary>
		public string GetProperty(ISchemaManagerItem managerItem, string propertyName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(propertyName, "propertyName");
			GetProperties(managerItem).TryGetValue(propertyName, out string value);
			return value;
		}

		/// <summary>
		/// Saves each of the properties; with <paramref name="invalidate"/> the item drops its schema instance
		/// afterwards.
		/// </summary>
		public void SetProperties(ISchemaManagerItem item, Dictionary<string, string> properties,
				bool invalidate = true) {
			ValidateUtilities.CheckArgumentNull(properties, "properties");
			foreach (KeyValuePair<string, string> property in properties) {
				SaveProperty(item, property.Key, property.Value);
			}
			if (invalidate) {
				item.Invalidate();
			}
		}

		public void SetProperty(ISchemaManagerItem managerItem, string propertyName, string propertyValue,
				bool invalidate) {
			SaveProperty(managerItem, propertyName, propertyValue);
			if (invalidate) {
				managerItem.Invalidate();
			}
		}

		/// <summary>
		/// Saves the property without invalidating the item.
		/// </summary>
		public void SetProperty(ISchemaManagerItem managerItem, string propertyName, string propertyValue) {
			SetProperty(managerItem, propertyName, propertyValue, false);
		}

		#endregion

	}

	#endregion

}
