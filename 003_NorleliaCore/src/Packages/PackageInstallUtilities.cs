namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	#region Class: PackageInstallUtilities

	/// <summary>
	/// Installs the content of saved packages into the workspace: updates the tables of their entity
	/// schemas, runs their SQL scripts and writes their data into those tables.
	/// </summary>
	/// <remarks>
	/// Each step and each item is reported through the events; a failing item raises
	/// <see cref="InstallError"/> and the install goes on with the next one.
	/// </remarks>
	public class PackageInstallUtilities
	{

		#region Fields: Private

		private readonly UserConnection _userConnection;

		#endregion

		#region Constructors: Public

		public PackageInstallUtilities(UserConnection userConnection, Guid workspaceId) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			_userConnection = userConnection;
			WorkspaceId = workspaceId;
		}

		#endregion

		#region Properties: Public

		public Guid WorkspaceId { get; private set; }

		#endregion

		#region Events

		public event EventHandler<InstallStartEventArgs> InstallStart;

		public event EventHandler<InstallErrorEventArgs> InstallError;

		public event EventHandler<InstallSuccessEventArgs> InstallSuccess;

		public event EventHandler<SchemaDBActionsAddedEventArgs> SchemaDBActionsAdded;

		public event EventHandler<InstallMessageEventArgs> InstallMessage;

		#endregion

		#region Methods: Private

		private static string ReadText(Stream stream) {
			if (stream == null) {
				return null;
			}
			using (var reader = new StreamReader(stream)) {
				return reader.ReadToEnd();
			}
		}

		private void OnInstallStart(PackageInstallOperationType operationType) {
			InstallStart?.Invoke(this, new InstallStartEventArgs(operationType));
		}

		private void OnInstallSuccess(PackageInstallOperationType operationType, Descriptor descriptor) {
			InstallSuccess?.Invoke(this, new InstallSuccessEventArgs(operationType, descriptor.Name,
				descriptor.Package?.Name, descriptor.UId));
		}

		private void OnInstallError(PackageInstallOperationType operationType, Descriptor descriptor, Exception exception) {
			InstallError?.Invoke(this, new InstallErrorEventArgs(operationType, descriptor.Name,
				descriptor.Package?.Name, descriptor.UId, exception));
		}

		/// <summary>
		/// Condition of the row of the entity that holds the key values of the entity given.
		/// </summary>
		private static void AddKeyConditions(Query query, IEnumerable<EntitySchemaColumn> keyColumns, Entity entity,
				bool isFirst) {
			foreach (EntitySchemaColumn column in keyColumns) {
				QueryColumnExpression value = Column.Parameter(entity.GetColumnValue(column.ColumnValueName));
				if (isFirst) {
					query.Where(column.ColumnValueName).IsEqual(value);
					isFirst = false;
				} else {
					query.And(column.ColumnValueName).IsEqual(value);
				}
			}
		}

		private bool GetIsRowExists(EntitySchema entitySchema, IEnumerable<EntitySchemaColumn> keyColumns, Entity entity) {
			var select = new Select(_userConnection)
				.Column(Func.Count(Column.Asterisk()))
				.From(entitySchema.Name);
			AddKeyConditions(select, keyColumns, entity, true);
			return select.ExecuteScalar<int>() > 0;
		}

		private void InsertRow(EntitySchema entitySchema, IEnumerable<EntitySchemaColumn> columns, Entity entity) {
			var insert = new Insert(_userConnection).Into(entitySchema.Name);
			foreach (EntitySchemaColumn column in columns) {
				insert.Set(column.ColumnValueName, Column.Parameter(entity.GetColumnValue(column.ColumnValueName)));
			}
			insert.Execute();
		}

		private void UpdateRow(EntitySchema entitySchema, IEnumerable<EntitySchemaColumn> columns,
				IEnumerable<EntitySchemaColumn> keyColumns, Entity entity) {
			List<EntitySchemaColumn> valueColumns = columns.Except(keyColumns).ToList();
			if (valueColumns.Count == 0) {
				return;
			}
			var update = new Update(_userConnection, entitySchema.Name);
			foreach (EntitySchemaColumn column in valueColumns) {
				update.Set(column.ColumnValueName, Column.Parameter(entity.GetColumnValue(column.ColumnValueName)));
			}
			AddKeyConditions(update, keyColumns, entity, true);
			update.Execute();
		}

		/// <summary>
		/// Writes the rows of the data of a package into the table of its entity schema: a row found
		/// by the key columns is updated (left as it is when the data install only the first time),
		/// other rows are inserted.
		/// </summary>
		private void InstallSchemaData(Package package, PackageSchemaDataDescriptor schemaData,
				IPackageContentProvider contentProvider) {
			EntitySchema entitySchema = _userConnection.EntitySchemaManager.GetInstanceByUId(schemaData.Schema.UId);
			List<EntitySchemaColumn> columns = schemaData.Columns
				.Select(column => entitySchema.Columns.FindByUId(column.ColumnUId))
				.Where(column => column != null)
				.ToList();
			List<EntitySchemaColumn> keyColumns = schemaData.Columns
				.Where(column => column.IsKey)
				.Select(column => entitySchema.Columns.FindByUId(column.ColumnUId))
				.Where(column => column != null)
				.ToList();
			if (keyColumns.Count == 0) {
				keyColumns.Add(entitySchema.PrimaryColumn);
			}
			using (Stream data = contentProvider.GetPackageSchemaData(package, schemaData)) {
				if (data == null) {
					return;
				}
				ICollection<Entity> entities = new PackageSchemaDataUtilities(_userConnection).Deserialize(data, entitySchema);
				foreach (Entity entity in entities) {
					if (!GetIsRowExists(entitySchema, keyColumns, entity)) {
						InsertRow(entitySchema, columns, entity);
					} else if (schemaData.InstallType != SysPackageSchemaDataInstallType.FirstInstall) {
						UpdateRow(entitySchema, columns, keyColumns, entity);
					}
				}
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Brings the tables of the changed entity schemas of the packages in line with the schemas
		/// (<see cref="DbStructureInstaller"/>).
		/// </summary>
		public void InstallSchemaDBStructure(IEnumerable<Package> packages) {
			List<SchemaDescriptor> schemas = packages.SelectMany(package => package.Schemas)
				.Where(schema => schema.IsChanged && !schema.IsDeleted && schema.ManagerName == "EntitySchemaManager")
				.ToList();
			if (schemas.Count == 0) {
				return;
			}
			OnInstallStart(PackageInstallOperationType.SchemaDBStructure);
			var installer = new DbStructureInstaller(_userConnection);
			foreach (SchemaDescriptor schema in schemas) {
				try {
					installer.InstallSchemas(new[] { schema.UId }, false, default(ActionsConfig));
					OnInstallSuccess(PackageInstallOperationType.SchemaDBStructure, schema);
				} catch (Exception exception) {
					OnInstallError(PackageInstallOperationType.SchemaDBStructure, schema, exception);
				}
			}
		}

		/// <summary>
		/// Runs the SQL scripts of the packages for the database engine in use, each after the scripts
		/// it depends on. A loop among the scripts throws <see cref="SqlScriptLoopsException"/>.
		/// </summary>
		public void InstallSqlScripts(IEnumerable<Package> packages, IPackageContentProvider contentProvider) {
			List<SqlScriptDescriptor> sqlScripts = packages.SelectMany(package => package.SqlScripts)
				.Where(sqlScript => sqlScript.IsChanged && !sqlScript.IsDeleted
					&& Equals(sqlScript.DBEngineType, _userConnection.DBEngine.DBEngineType))
				.ToList();
			if (sqlScripts.Count == 0) {
				return;
			}
			OnInstallStart(PackageInstallOperationType.SqlScript);
			foreach (SqlScriptDescriptor sqlScript in sqlScripts.OrderForInstall()) {
				try {
					string sqlText = ReadText(contentProvider.GetSqlScript(sqlScript.Package, sqlScript));
					if (!string.IsNullOrWhiteSpace(sqlText)) {
						using (DBExecutor dbExecutor = _userConnection.EnsureDBConnection()) {
							dbExecutor.Execute(sqlText);
						}
					}
					OnInstallSuccess(PackageInstallOperationType.SqlScript, sqlScript);
				} catch (Exception exception) {
					OnInstallError(PackageInstallOperationType.SqlScript, sqlScript, exception);
				}
			}
		}

		/// <summary>
		/// Writes the changed data of the packages into the tables of their entity schemas.
		/// </summary>
		public void InstallPackageData(IEnumerable<Package> packages, IPackageContentProvider contentProvider,
				PackageInstallOptions options) {
			List<PackageSchemaDataDescriptor> schemaDatas = packages.SelectMany(package => package.PackageData)
				.Where(schemaData => schemaData.IsChanged && !schemaData.IsDeleted && schemaData.Schema != null)
				.ToList();
			if (schemaDatas.Count == 0) {
				return;
			}
			OnInstallStart(PackageInstallOperationType.SchemaData);
			foreach (PackageSchemaDataDescriptor schemaData in schemaDatas) {
				try {
					InstallSchemaData(schemaData.Package, schemaData, contentProvider);
					OnInstallSuccess(PackageInstallOperationType.SchemaData, schemaData);
				} catch (Exception exception) {
					OnInstallError(PackageInstallOperationType.SchemaData, schemaData, exception);
				}
			}
		}

		#endregion

	}

	#endregion
}
