/*
 * Reads and writes schema metadata and schema content rows through the UserConnection given to the
 * constructor, which every query and command uses. GetMetadataConfigs and GetContentConfigs load
 * the rows for one workspace by joining each schema to its package. UpdateMetadata rewrites one
 * schema's metadata, and CreateContent adds one content row. Text goes in and out of the database
 * as streams. No state besides the connection is kept between calls.
 */
namespace Norlelia.Core.Metadata
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.IO;
	using Norlelia.Common;
	using Norlelia.Core.DB;
	using Norlelia.Core.DesignMode;

	internal class DBSchemaDataManager : ISchemaDataProvider, ISchemaDataSaver
	{
		#region Constants: Internal

		/// <summary>
		/// These manager names pick which schemas GetMetadataConfigs returns; schemas with any
		/// other manager are left out.
		/// </summary>
		internal const string ClientUnitSchemaManagerName = "ClientUnitSchemaManager";
		internal const string SourceCodeSchemaManagerName = "SourceCodeSchemaManager";

		#endregion

		#region Fields: Private

		private readonly UserConnection _userConnection;

		#endregion

		#region Constructors: Public

		/// <exception cref="ArgumentNullException"><paramref name="userConnection"/>
		/// is <c>null</c>.</exception>
		public DBSchemaDataManager(UserConnection userConnection) {
			ValidateUtilities.CheckArgumentNull(userConnection, nameof(userConnection));
			_userConnection = userConnection;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns one config per workspace schema whose manager is one of the two names above. A
		/// schema with null MetaData is skipped, so the result can hold fewer items than matching
		/// rows, and it is empty when none match.
		/// </summary>
		public IEnumerable<SchemaMetadataConfig> GetMetadataConfigs(Guid workspaceId) {
			Collection<SchemaMetadataConfig> configs = new Collection<SchemaMetadataConfig>();
			var select = new Select(_userConnection)
					.Column("SysSchema", "Id")
					.Column("SysSchema", "Name")
					.Column("SysSchema", "ManagerName")
					.Column("SysSchema", "MetaData")
				.From("SysSchema")
					.InnerJoin("SysPackage")
					.On("SysSchema", "SysPackageId").IsEqual("SysPackage", "Id")
				.Where("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(workspaceId))
					.And("SysSchema", "ManagerName").In(
							Column.Parameter(DBSchemaDataManager.SourceCodeSchemaManagerName),
							Column.Parameter(DBSchemaDataManager.ClientUnitSchemaManagerName)) as Select;
			// The connection and reader are disposed as soon as the loop ends, so the returned
			// collection holds only copied ids and strings.
			using (DBExecutor dbExecutor = _userConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						Stream metadataStream = DBUtilities.GetStreamValue(reader, "MetaData");
						if (metadataStream != null) {
							var config = new SchemaMetadataConfig{
								SchemaId = DBUtilities.GetColumnValue<Guid>(reader, "Id"),
								SchemaName = DBUtilities.GetColumnValue<string>(reader, "Name"),
								SchemaManagerName = DBUtilities.GetColumnValue<string>(reader,
									"ManagerName"),
								Metadata = StreamUtilities.GetContent(metadataStream)
							};
							configs.Add(config);
						}
					}
				}
			}
			return configs;
		}

		/// <summary>
		/// Groups every content row in the workspace by schema id, with no filter on manager name.
		/// A schema with three content rows gives one key with a list of three, and a schema with
		/// no content gets no key.
		/// </summary>
		public IDictionary<Guid, IList<SchemaContentConfig>> GetContentConfigs(Guid workspaceId) {
			Dictionary<Guid, IList<SchemaContentConfig>> configs =
				new Dictionary<Guid, IList<SchemaContentConfig>>();
			var select = new Select(_userConnection)
					.Column("SysSchemaContent", "SysSchemaId").As("SchemaId")
					.Column("SysSchemaContent", "Content")
					.Column("SysSchemaContent", "ContentType")
				.From("SysSchemaContent")
					.InnerJoin("SysSchema")
					.On("SysSchemaContent", "SysSchemaId").IsEqual("SysSchema", "Id")
					.InnerJoin("SysPackage")
					.On("SysSchema", "SysPackageId").IsEqual("SysPackage", "Id")
				.Where("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(workspaceId)) as Select;
			using (DBExecutor dbExecutor = _userConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						Guid schemaId = DBUtilities.GetColumnValue<Guid>(reader, "SchemaId");
						Stream contentStream = DBUtilities.GetStreamValue(reader, "Content");
						SchemaContentType schemaContentType = DBUtilities.GetColumnValue<SchemaContentType>
							(reader, "ContentType");
						// A null Content column becomes an empty string, so that row is still
						// added rather than skipped.
						string content = contentStream != null
							? StreamUtilities.GetContent(contentStream) : string.Empty;
						var config = new SchemaContentConfig{
							SchemaId = schemaId,
							Content = content,
							ContentType = schemaContentType
						};
						IList<SchemaContentConfig> schemaConfigs;
						if (!configs.TryGetValue(schemaId, out schemaConfigs)) {
							schemaConfigs = new List<SchemaContentConfig>();
							configs.Add(schemaId, schemaConfigs);
						}
						schemaConfigs.Add(config);
					}
				}
			}
			return configs;
		}

		/// <exception cref="ArgumentNullException"><paramref name="metadataConfig"/>
		/// is <c>null</c>.</exception>
		public void UpdateMetadata(SchemaMetadataConfig metadataConfig) {
			ValidateUtilities.CheckArgumentNull(metadataConfig, nameof(metadataConfig));
			// An empty SchemaId is rejected before the update is built, since the command matches
			// the row by Id.
			ValidateUtilities.CheckArgumentEmpty(metadataConfig.SchemaId, "metadataConfig.SchemaId");
			Guid schemaId = metadataConfig.SchemaId;
			using (Stream stream = metadataConfig.Metadata.ToStream()) {
				(new Update(_userConnection, "SysSchema")
					.Set("MetaData", Column.Parameter(stream))
					.Where("Id").IsEqual(Column.Parameter(schemaId))
					as Update)
					.Execute();
			}
		}

		/// <exception cref="ArgumentNullException"><paramref name="contentConfig"/>
		/// is <c>null</c>.</exception>
		public void CreateContent(SchemaContentConfig contentConfig) {
			ValidateUtilities.CheckArgumentNull(contentConfig, nameof(contentConfig));
			ValidateUtilities.CheckArgumentEmpty(contentConfig.SchemaId, "contentConfig.SchemaId");
			// Each call makes a fresh Id, so calling twice with the same config inserts two rows;
			// the content type is stored as its integer value.
			using (Stream stream = contentConfig.Content.ToStream()) {
				Guid schemaId = contentConfig.SchemaId;
				int type = (int)contentConfig.ContentType;
				new Insert(_userConnection)
					.Set("Id", Column.Parameter(Guid.NewGuid()))
					.Set("SysSchemaId", Column.Parameter(schemaId))
					.Set("ContentType", Column.Parameter(type))
					.Set("Content", Column.Parameter(stream))
					.Into("SysSchemaContent")
					.Execute();
			}
		}

		#endregion
	}
}
