/*
 * Reads and writes the database-stored parts of a package schema for one workspace: JS, LESS and
 * C# source content, client-unit dependencies, extra properties and metadata. A content read first
 * resolves the schema's row id from its UId through a workspace view, then selects the row with
 * the requested content type. Each save opens its own executor and transaction, deletes the
 * schema's existing rows of that kind, inserts new ones, and on any exception rolls back and
 * rethrows. StartTransaction, CommitTransaction and RollbackTransaction instead share one executor
 * kept in a field, which Dispose releases; Commit and Rollback need StartTransaction to have run
 * first.
 */
namespace Norlelia.Core.DesignMode
{

	#region Using Directives

	using System;
	using System.Data;
	using System.IO;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Packages;

	#endregion

	#region Class: DBSchemaContentProvider

	/// <summary>
	/// Provides content of the package schemas saved as database columns.
	/// </summary>
	internal class DBSchemaContentProvider : ISchemaContentReader, ISchemaContentSaver, ISchemaChanger, ISchemaTransaction,
		IDisposable
	{

		#region Fields: Private

		private readonly UserConnection _userConnection;
		/// <summary>
		/// Scopes every UId-based lookup to one workspace; the constructor rejects an empty Guid.
		/// </summary>
		private readonly Guid _workspaceId;
		/// <summary>
		/// Set only by StartTransaction and cleared by Dispose; the other methods open their own
		/// executor and do not touch it.
		/// </summary>
		private DBExecutor _dbExecutor;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Create instance of the <see cref="DBSchemaContentProvider"/> class.
		/// </summary>
		/// <param name="userConnection">User connection<see cref="UserConnection"/> instance.</param>
		/// <param name="workspaceId">Gets or sets workspace identifier.</param>
		public DBSchemaContentProvider(UserConnection userConnection, Guid workspaceId) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			ValidateUtilities.CheckArgumentEmpty(workspaceId, "workspaceId");
			_userConnection = userConnection;
			_workspaceId = workspaceId;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Returns null when no schema with this UId exists in the workspace or it has no row of
		/// the given content type.
		/// </summary>
		private Stream GetContentStream(ItemDescriptor schema, SchemaContentType contentType) {
			// The inner select turns the schema UId plus workspace id into the SysSchema row id
			// that content rows are keyed by.
			Select schemaContentSelect = new Select(_userConnection)
				.Column("Content")
				.From("SysSchemaContent")
				.Where("SysSchemaId").IsEqual(new Select(_userConnection)
					.Column("Id")
					.From("VwSysSchemaInWorkspace")
					.Where("UId").IsEqual(Column.Parameter(schema.UId))
					.And("SysWorkspaceId").IsEqual(Column.Parameter(_workspaceId)) as Select)
				.And("ContentType").IsEqual(Column.Parameter(contentType)) as Select;
			using (DBExecutor dbExecutor = _userConnection.EnsureDBConnection()) {
				using (IDataReader reader = schemaContentSelect.ExecuteReader(dbExecutor)) {
					// Only the first matching row is read.
					return reader.Read() ? DBUtilities.GetStreamValue(reader, "Content") : null;
				}
			}
		}

		/// <summary>
		/// Works as a replace: the schema's old row of this content type is removed before any new
		/// one is written, all in one transaction.
		/// </summary>
		private void SaveContent(Stream content, ItemDescriptor schema, SchemaContentType contentType) {
			using (DBExecutor dbExecutor = _userConnection.EnsureDBConnection()) {
				try {
					dbExecutor.StartTransaction();
					Guid schemaId = WorkspaceUtilities.GetSchemaIdByUId(schema.UId, _userConnection, _workspaceId);
					(new Delete(_userConnection)
						.From("SysSchemaContent")
						.Where("SysSchemaId").IsEqual(Column.Parameter(schemaId))
						.And("ContentType").IsEqual(Column.Parameter(contentType)) as Delete).Execute();
					// Null or empty content skips the insert, so saving empty content leaves the
					// schema with no row of that type.
					if (!StreamUtilities.IsNullOrEmpty(content)) {
						SysSchemaContent schemaContent = new SysSchemaContent(_userConnection);
						schemaContent.SetDefColumnValues();
						schemaContent.Id = Guid.NewGuid();
						schemaContent.ContentType = (int) contentType;
						schemaContent.SetStreamValue("Content", content);
						schemaContent.SysSchemaId = schemaId;
						schemaContent.Save();
					}
					dbExecutor.CommitTransaction();
				} catch {
					// Rolling back undoes the delete as well, so a failed save keeps the previous
					// content; the original exception is rethrown.
					dbExecutor.RollbackTransaction();
					throw;
				}
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Appends to the given collection without clearing it, and returns true only when at least
		/// one row was read. Rows are matched on the item's SysSchema id directly, not on UId and
		/// workspace.
		/// </summary>
		public bool ReadDependencies(MetaItem item, ClientUnitSchemaDependencyCollection dependencies) {
			ValidateUtilities.CheckArgumentNull(item, "item");
			ValidateUtilities.CheckArgumentNull(dependencies, "dependencies");
			bool isReadSuccess = false;
			Select selectClientUnitDependency = new Select(_userConnection)
				.Column("UId")
				.Column("Name")
				.Column("CreatedInSchemaUId")
				.Column("ModifiedInSchemaUId")
				.Column("SchemaUId")
				.Column("ManagerName")
				.From("SysClientUnitSchemaDependency")
				.Where("SysSchemaId").IsEqual(Column.Parameter(item.Id)) as Select;
			selectClientUnitDependency.ExecuteReader(dr => {
				var clientUnitDependency = new ClientUnitSchemaDependency {
					UId = DBUtilities.GetColumnValue<Guid>(dr, "UId"),
					Name = DBUtilities.GetColumnValue<string>(dr, "Name"),
					CreatedInSchemaUId = DBUtilities.GetColumnValue<Guid>(dr, "CreatedInSchemaUId"),
					ModifiedInSchemaUId = DBUtilities.GetColumnValue<Guid>(dr, "ModifiedInSchemaUId"),
					SchemaUId = DBUtilities.GetColumnValue<Guid>(dr, "SchemaUId"),
					ManagerName = DBUtilities.GetColumnValue<string>(dr, "ManagerName")
				};
				dependencies.Add(clientUnitDependency);
				isReadSuccess = true;
			});
			return isReadSuccess;
		}

		/// <summary>
		/// Each public save maps to one content type; C# source is stored as SourceCode, which
		/// ReadCs uses as well.
		/// </summary>
		public void SaveJs(ItemDescriptor schema, Stream content) {
			SaveContent(content, schema, SchemaContentType.Js);
		}

		public void SaveLess(ItemDescriptor schema, Stream content) {
			SaveContent(content, schema, SchemaContentType.Less);
		}

		public void SaveCs(ItemDescriptor schema, Stream content) {
			SaveContent(content, schema, SchemaContentType.SourceCode);
		}

		public Stream ReadJs(ItemDescriptor schema) {
			// An empty UId is rejected before any query runs.
			ValidateUtilities.CheckArgumentEmpty(schema.UId, "schema.UId");
			return GetContentStream(schema, SchemaContentType.Js);
		}

		public Stream ReadLess(ItemDescriptor schema) {
			ValidateUtilities.CheckArgumentEmpty(schema.UId, "schema.UId");
			return GetContentStream(schema, SchemaContentType.Less);
		}

		public Stream ReadCs(ItemDescriptor schema) {
			ValidateUtilities.CheckArgumentEmpty(schema.UId, "schema.UId");
			return GetContentStream(schema, SchemaContentType.SourceCode);
		}

		/// <summary>
		/// Replaces all dependency rows of the item in one transaction; an empty collection just
		/// clears them.
		/// </summary>
		public void SaveDependencies(IManagerItem item, ClientUnitSchemaDependencyCollection dependencies) {
			ValidateUtilities.CheckArgumentNull(item, "item");
			ValidateUtilities.CheckArgumentNull(dependencies, "dependencies");
			using (DBExecutor dbExecutor = _userConnection.EnsureDBConnection()) {
				try {
					dbExecutor.StartTransaction();
					// Executed on this executor so the delete is part of the transaction that the
					// inserts commit or roll back.
					new Delete(_userConnection)
						.From("SysClientUnitSchemaDependency")
						.Where("SysSchemaId").IsEqual(Column.Parameter(item.Id))
					.Execute(dbExecutor);
					foreach (ClientUnitSchemaDependency clientUnitSchemaDependency in dependencies) {
						SysClientUnitSchemaDependency sysClientUnitSchemaDependency =
							new SysClientUnitSchemaDependency(_userConnection);
						sysClientUnitSchemaDependency.SetDefColumnValues();
						// Each row gets a new Id; the dependency's own UId is stored in a separate
						// column.
						sysClientUnitSchemaDependency.Id = Guid.NewGuid();
						sysClientUnitSchemaDependency.UId = clientUnitSchemaDependency.UId;
						sysClientUnitSchemaDependency.Name = clientUnitSchemaDependency.Name;
						sysClientUnitSchemaDependency.CreatedInSchemaUId = clientUnitSchemaDependency.CreatedInSchemaUId;
						sysClientUnitSchemaDependency.ModifiedInSchemaUId =
							clientUnitSchemaDependency.ModifiedInSchemaUId;
						sysClientUnitSchemaDependency.SchemaUId = clientUnitSchemaDependency.SchemaUId;
						sysClientUnitSchemaDependency.ManagerName = clientUnitSchemaDependency.ManagerName;
						sysClientUnitSchemaDependency.SysSchemaId = item.Id;
						sysClientUnitSchemaDependency.Save();
					}
					dbExecutor.CommitTransaction();
				} catch {
					dbExecutor.RollbackTransaction();
					throw;
				}
			}
		}

		/// <summary>
		/// Writes the stream into the entity's MetaData column and saves it at once, with no
		/// transaction of its own.
		/// </summary>
		public void SaveMetaData(Stream metaData, SysSchema sysSchema) {
			ValidateUtilities.CheckArgumentNull(metaData, "metaData");
			ValidateUtilities.CheckArgumentNull(sysSchema, "sysSchema");
			sysSchema.SetStreamValue("MetaData", metaData);
			sysSchema.Save();
		}

		public void SaveExtraProperties(ISchemaManagerItem item) {
			ValidateUtilities.CheckArgumentNull(item, "item");
			using (DBExecutor dbExecutor = _userConnection.EnsureDBConnection()) {
				// The transaction starts before the try, so a failure to start it is not followed
				// by a rollback.
				dbExecutor.StartTransaction();
				try {
					new Delete(_userConnection)
						.From("SysSchemaProperty")
						.Where("SysSchemaId").IsEqual(Column.Parameter(item.Id))
					.Execute(dbExecutor);
					// The early commit keeps the delete, so an item with no extra properties ends
					// up with none stored.
					if (item.ExtraProperties.IsNullOrEmpty()) {
						dbExecutor.CommitTransaction();
						return;
					}
					foreach (ExtraProperty property in item.ExtraProperties) {
						SysSchemaProperty newProperty = new SysSchemaProperty(_userConnection);
						object value = property.Value;
						newProperty.SetDefColumnValues();
						newProperty.Id = Guid.NewGuid();
						newProperty.SysSchemaId = item.Id;
						newProperty.Name = property.Name;
						// Values are stored as text: null becomes an empty string, and an integer
						// 5 becomes "5".
						newProperty.Value = value == null ? String.Empty : value.ToString();
						newProperty.Save();
					}
					dbExecutor.CommitTransaction();
				} catch {
					dbExecutor.RollbackTransaction();
					throw;
				}
			}
		}

		public void SaveItem(SysSchema schema) {
			ValidateUtilities.CheckArgumentNull(schema, "schema");
			schema.Save();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Nulling the field makes a second call do nothing.
		/// </summary>
		public void Dispose() {
			if (_dbExecutor != null) {
				_dbExecutor.Dispose();
				_dbExecutor = null;
			}
		}

		public void StartTransaction() {
			// The executor stays in the field until Dispose, so Commit or Rollback can reach it.
			_dbExecutor = _userConnection.EnsureDBConnection();
			_dbExecutor.StartTransaction();
		}

		public void CommitTransaction() {
			// Throws if StartTransaction was never called or Dispose already cleared the executor.
			ValidateUtilities.CheckArgumentNull(_dbExecutor, "DBExecutor");
			_dbExecutor.CommitTransaction();
		}

		public void RollbackTransaction() {
			ValidateUtilities.CheckArgumentNull(_dbExecutor, "DBExecutor");
			_dbExecutor.RollbackTransaction();
		}

		#endregion

	}
	#endregion

}
