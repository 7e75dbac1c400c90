/*
 * Reads one binary column value of one database record as a user-level resource. The schema is
 * given by name or by UId string, and the column by UId, falling back to the schema's primary
 * image column when the UId is empty. The record is found by its primary key. Fetch resolves the
 * schema, and GetResourceArray runs the select. For SysImage rows the MimeType column is also read
 * into ResourceType.
 */
namespace Norlelia.Core
{
	using System;
	using System.Data;
	using Norlelia.Core.DB;
	using Norlelia.Common;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Configuration;

	///<summary>
	/// Контроллер для работы с запросами к объекту, хранимому в бд
	///</summary>
	public class EntityResource: UserLevelResource
	{

		#region Fields: Private
		private readonly string _resourceSchemaIdentity;

		private readonly Guid _resourceColumnUId;

		private readonly Guid _resourceId;
		#endregion

		#region Constructors: Public

		public EntityResource(UserConnection userConnection, string resourceSchemaIdentity, Guid resourceColumnUId,
			Guid resourceId) : base(userConnection)
		{
			_resourceSchemaIdentity = resourceSchemaIdentity;
			_resourceColumnUId = resourceColumnUId;
			_resourceId = resourceId;
		}

		/// <summary>
		/// The column UId is resolved from its name here. An unknown column name leaves Guid.Empty,
		/// which makes GetResourceArray fall back to the primary image column.
		/// </summary>
		public EntityResource(UserConnection userConnection, string resourceSchemaName, string resourceColumnName,
			Guid resourceId) : base(userConnection) {
			_resourceSchemaIdentity = resourceSchemaName;
			EntitySchemaColumn resourceColumn = userConnection.EntitySchemaManager.GetInstanceByName(resourceSchemaName)
				.Columns.FindByName(resourceColumnName);
			_resourceColumnUId = resourceColumn != null ? resourceColumn.UId : Guid.Empty;
			_resourceId = resourceId;
		}
		#endregion

		#region Methods: Private

		private byte[] GetResourceArray(EntitySchema entitySchema) {
			string resourceColumnName;
			byte[] result = null;
			// With a column UId, GetByUId supplies the column name. Otherwise the primary image
			// column is used, and a schema without one yields null.
			if (!Guid.Empty.Equals(_resourceColumnUId)) {
				resourceColumnName = entitySchema.Columns.GetByUId(_resourceColumnUId).Name;
			} else {
				if (entitySchema.PrimaryImageColumn == null) {
					return null;
				}
				resourceColumnName = entitySchema.PrimaryImageColumn.Name;
			}
			if (!string.IsNullOrEmpty(resourceColumnName)) {
				bool isSysImageSchema = entitySchema.Name == typeof(SysImage).Name;
				var select = (Select)new Select(UserConnection)
					.Column(resourceColumnName)
					.From(entitySchema.Name)
					.Where(entitySchema.PrimaryColumn.Name).IsEqual(Column.Parameter(_resourceId));
				if (isSysImageSchema) {
					select.Columns.Add("MimeType");
				}
				// The result stays null unless the reader callback runs for a matching row.
				select.ExecuteReader(dataReader => {
					result = dataReader.GetColumnValue<byte[]>(resourceColumnName);
					if (isSysImageSchema) {
						ResourceType = dataReader.GetColumnValue<string>("MimeType");
					}
				});
			}
			return result;
		}

		#endregion

		#region Methods: Public
		public override byte[] Fetch() {
			// An empty record id returns null without querying the database.
			if (GuidUtilities.IsEmpty(_resourceId)) {
				return null;
			}
			EntitySchemaManager schemaManager = UserConnection.EntitySchemaManager;
			// A string that is a valid GUID is treated as a schema UId; any other string is
			// treated as a schema name.
			EntitySchema schema = StringUtilities.IsValidGuid(_resourceSchemaIdentity)
				? schemaManager.GetInstanceByUId(new Guid(_resourceSchemaIdentity))
				: schemaManager.GetInstanceByName(_resourceSchemaIdentity);
			return GetResourceArray(schema);
		}

		public override string GetResourceUniqueIdentity() {
			// Joins schema identity, column UId and record id with no separator. The UId part is
			// the text of Guid.Empty when the named column was not found.
			return string.Concat(_resourceSchemaIdentity, _resourceColumnUId, _resourceId);
		}

		#endregion
	}
}
