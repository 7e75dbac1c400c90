/*
 * Reads the package content of one workspace from the database. Every select built here joins its
 * element table to SysPackage and filters on the package UId and WorkspaceId, so a package with
 * the same UId in another workspace is never read. ReadRows runs each select on a connection from
 * the system user connection and hands each row to a closure that fills the caller's result.
 * Single binary values come back as a MemoryStream over the bytes, or null when no row or only
 * DBNull matched, and the resource methods read nothing from the database.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.IO;
	using System.Text;
	using Norlelia.Common;
	using Norlelia.Core.DB;
	using Norlelia.Core.DesignMode;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;

	#region Class: PackageContentDBProvider

	/// <summary>
	/// Reads the content of the packages of a workspace from the database.
	/// </summary>
	public class PackageContentDBProvider : IPackageContentProvider
	{

		#region Fields: Private

		/// <summary>
		/// Source of the system user connection, read again on each use through
		/// SystemUserConnection.
		/// </summary>
		private readonly AppConnection _appConnection;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// A null connection throws through CheckArgumentNull; workspaceId is stored as given and
		/// scopes every select built here.
		/// </summary>
		public PackageContentDBProvider(AppConnection appConnection, Guid workspaceId) {
			ValidateUtilities.CheckArgumentNull(appConnection, "appConnection");
			_appConnection = appConnection;
			WorkspaceId = workspaceId;
		}

		#endregion

		#region Properties: Protected

		protected Guid WorkspaceId { get; private set; }

		protected UserConnection SystemUserConnection {
			get {
				return _appConnection.SystemUserConnection;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Returns null for DBNull; any other value is cast to byte[], so a non-binary column
		/// throws InvalidCastException.
		/// </summary>
		private static byte[] GetBytes(IDataReader reader, string columnName) {
			int ordinal = reader.GetOrdinal(columnName);
			return reader.IsDBNull(ordinal) ? null : (byte[])reader.GetValue(ordinal);
		}

		/// <summary>
		/// Runs the select and calls the action for each row.
		/// </summary>
		private void ReadRows(Select select, Action<IDataReader> rowAction) {
			// The using blocks dispose the reader and the executor when reading ends, also when
			// rowAction throws.
			using (DBExecutor dbExecutor = SystemUserConnection.EnsureDBConnection()) {
				using (IDataReader reader = select.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						rowAction(reader);
					}
				}
			}
		}

		private static Stream ToStream(byte[] bytes) {
			return bytes == null ? null : new MemoryStream(bytes);
		}

		/// <summary>
		/// Reads one binary column of the element of a package selected by its UId.
		/// </summary>
		private byte[] ReadElementBytes(string schemaName, string columnName, Package package, Guid elementUId) {
			// schemaName and columnName are table and column names, not parameters; each caller
			// here passes a fixed table that the query joins through its UId and SysPackageId
			// columns.
			var select = (Select)new Select(SystemUserConnection)
				.Column(schemaName, columnName).As("Value")
				.From(schemaName)
				.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual(schemaName, "SysPackageId")
				.Where(schemaName, "UId").IsEqual(Column.Parameter(elementUId))
				.And("SysPackage", "UId").IsEqual(Column.Parameter(package.UId))
				.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId));
			byte[] result = null;
			// Keeps the first non-null value: for rows DBNull then X the result is X, and later
			// rows are ignored once a value is found.
			ReadRows(select, reader => {
				if (result == null) {
					result = GetBytes(reader, "Value");
				}
			});
			// Null when no row matched or every matching value was DBNull.
			return result;
		}

		private Stream GetSchemaContent(Package package, SchemaDescriptor schema, SchemaContentType contentType) {
			// Same shape as ReadElementBytes, but through SysSchemaContent with one more join and
			// the content type compared as its int value.
			var select = (Select)new Select(SystemUserConnection)
				.Column("SysSchemaContent", "Content").As("Content")
				.From("SysSchemaContent")
				.InnerJoin("SysSchema").On("SysSchema", "Id").IsEqual("SysSchemaContent", "SysSchemaId")
				.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual("SysSchema", "SysPackageId")
				.Where("SysSchema", "UId").IsEqual(Column.Parameter(schema.UId))
				.And("SysPackage", "UId").IsEqual(Column.Parameter(package.UId))
				.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId))
				.And("SysSchemaContent", "ContentType").IsEqual(Column.Parameter((int)contentType));
			byte[] content = null;
			ReadRows(select, reader => {
				if (content == null) {
					content = GetBytes(reader, "Content");
				}
			});
			// A missing or DBNull content row gives a null stream, not an empty one.
			return ToStream(content);
		}

		#endregion

		#region Methods: Public

		public virtual Stream GetSchemaMetaData(Package package, SchemaDescriptor schema) {
			return ToStream(ReadElementBytes("SysSchema", "MetaData", package, schema.UId));
		}

		/// <summary>
		/// Binary values of the schema: its metadata under "MetaData".
		/// </summary>
		public virtual IDictionary<string, Stream> GetSchemaStreamValues(Package package, SchemaDescriptor schema) {
			// Holds at most one entry; when the schema has no metadata the dictionary is empty
			// rather than holding a null stream.
			var result = new Dictionary<string, Stream>();
			Stream metaData = GetSchemaMetaData(package, schema);
			if (metaData != null) {
				result["MetaData"] = metaData;
			}
			return result;
		}

		/// <summary>
		/// C# sources of the package schemas: schema name and source text; the bodies of its source code schemas and
		/// the classes that the manager generates for its process schemas (source name with its extension).
		/// </summary>
		public virtual IEnumerable<KeyValuePair<string, string>> GetSchemasSources(Package package) {
			var result = new List<KeyValuePair<string, string>>();
			// First pass: the stored source-code content of every schema of the package in this
			// workspace, read in one query.
			var select = (Select)new Select(SystemUserConnection)
				.Column("SysSchema", "Name").As("SchemaName")
				.Column("SysSchemaContent", "Content").As("Content")
				.From("SysSchemaContent")
				.InnerJoin("SysSchema").On("SysSchema", "Id").IsEqual("SysSchemaContent", "SysSchemaId")
				.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual("SysSchema", "SysPackageId")
				.Where("SysPackage", "UId").IsEqual(Column.Parameter(package.UId))
				.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId))
				.And("SysSchemaContent", "ContentType").IsEqual(Column.Parameter((int)SchemaContentType.SourceCode));
			ReadRows(select, reader => {
				byte[] content = GetBytes(reader, "Content");
				// Rows whose content is DBNull are skipped; the bytes are decoded as UTF-8.
				if (content != null) {
					string schemaName = (string)reader.GetValue(reader.GetOrdinal("SchemaName"));
					result.Add(new KeyValuePair<string, string>(schemaName, Encoding.UTF8.GetString(content)));
				}
			});
			// Second pass: only schemas in the in-memory package descriptor whose manager name
			// equals the process schema manager's name; their sources are produced by that
			// manager, not read from SysSchemaContent.
			ProcessSchemaManager processSchemaManager = SystemUserConnection.ProcessSchemaManager;
			foreach (SchemaDescriptor schema in package.Schemas) {
				if (schema.ManagerName != processSchemaManager.Name) {
					continue;
				}
				EntityCollection sources = processSchemaManager.GetSchemaSources(schema.UId, Guid.Empty,
					SystemUserConnection, out string errorMessage);
				// Each returned entity gives its Name column as the key and its Source bytes
				// decoded as UTF-8.
				foreach (Entity source in sources) {
					result.Add(new KeyValuePair<string, string>(source.GetTypedColumnValue<string>("Name"),
						Encoding.UTF8.GetString(source.GetBytesValue("Source"))));
				}
			}
			// Stored sources come first, then the process sources in the order of package.Schemas.
			return result;
		}

		public virtual Stream GetReferenceAssembly(Package package, AssemblyDescriptor schema) {
			// The Data column of SysPackageReferenceAssembly, looked up by the assembly descriptor
			// UId.
			return ToStream(ReadElementBytes("SysPackageReferenceAssembly", "Data", package, schema.UId));
		}

		public virtual IDictionary<string, string> GetSchemaProperties(Package package, SchemaDescriptor schema) {
			var result = new Dictionary<string, string>();
			// All name and value pairs stored for the schema in SysSchemaProperty.
			var select = (Select)new Select(SystemUserConnection)
				.Column("SysSchemaProperty", "Name").As("Name")
				.Column("SysSchemaProperty", "Value").As("Value")
				.From("SysSchemaProperty")
				.InnerJoin("SysSchema").On("SysSchema", "Id").IsEqual("SysSchemaProperty", "SysSchemaId")
				.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual("SysSchema", "SysPackageId")
				.Where("SysSchema", "UId").IsEqual(Column.Parameter(schema.UId))
				.And("SysPackage", "UId").IsEqual(Column.Parameter(package.UId))
				.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId));
			ReadRows(select, reader => {
				object value = reader.GetValue(reader.GetOrdinal("Value"));
				// A DBNull value is stored as null; if two rows share a name, the later row
				// overwrites the earlier.
				result[(string)reader.GetValue(reader.GetOrdinal("Name"))] = value == DBNull.Value ? null : (string)value;
			});
			return result;
		}

		public virtual Stream GetSqlScript(Package package, SqlScriptDescriptor sqlScript) {
			// The Body column of SysPackageSqlScript.
			return ToStream(ReadElementBytes("SysPackageSqlScript", "Body", package, sqlScript.UId));
		}

		public virtual Stream GetSchemaCs(Package package, SchemaDescriptor schema) {
			// The three content getters differ only in the content type they filter on.
			return GetSchemaContent(package, schema, SchemaContentType.SourceCode);
		}

		public virtual Stream GetSchemaJs(Package package, SchemaDescriptor schema) {
			return GetSchemaContent(package, schema, SchemaContentType.Js);
		}

		public virtual Stream GetSchemaLess(Package package, SchemaDescriptor schema) {
			return GetSchemaContent(package, schema, SchemaContentType.Less);
		}

		public virtual Stream GetPackageSchemaData(Package package, PackageSchemaDataDescriptor dataDescriptor) {
			// Data and FilterData below are two columns of the same SysPackageSchemaData row.
			return ToStream(ReadElementBytes("SysPackageSchemaData", "Data", package, dataDescriptor.UId));
		}

		public virtual Stream GetPackageSchemaDataFilter(Package package, PackageSchemaDataDescriptor dataDescriptor) {
			return ToStream(ReadElementBytes("SysPackageSchemaData", "FilterData", package, dataDescriptor.UId));
		}

		public virtual Dictionary<string, Stream> GetPackageSchemaDataLocalization(Package package,
				PackageSchemaDataDescriptor dataDescriptor) {
			var result = new Dictionary<string, Stream>();
			// One row per culture localization of the data element, joined to SysCulture for the
			// culture name.
			var select = (Select)new Select(SystemUserConnection)
				.Column("SysCulture", "Name").As("CultureName")
				.Column("SysPackageDataLcz", "Data").As("Data")
				.From("SysPackageDataLcz")
				.InnerJoin("SysCulture").On("SysCulture", "Id").IsEqual("SysPackageDataLcz", "SysCultureId")
				.InnerJoin("SysPackageSchemaData")
					.On("SysPackageSchemaData", "Id").IsEqual("SysPackageDataLcz", "SysPackageSchemaDataId")
				.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual("SysPackageSchemaData", "SysPackageId")
				.Where("SysPackageSchemaData", "UId").IsEqual(Column.Parameter(dataDescriptor.UId))
				.And("SysPackage", "UId").IsEqual(Column.Parameter(package.UId))
				.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId));
			ReadRows(select, reader => {
				// Keyed by culture name; a DBNull Data value yields a null stream entry, and a
				// repeated culture keeps the last row.
				result[(string)reader.GetValue(reader.GetOrdinal("CultureName"))] = ToStream(GetBytes(reader, "Data"));
			});
			return result;
		}

		/// <summary>
		/// Resources are kept as localizable values of the schemas, not as package files; the
		/// provider gives none.
		/// </summary>
		public virtual IDictionary<string, IDictionary<string, byte[]>> GetPackageResources(Package package) {
			// A new empty dictionary on each call, so a caller that adds to it changes nothing
			// shared.
			return new Dictionary<string, IDictionary<string, byte[]>>();
		}

		public virtual IDictionary<string, IDictionary<string, byte[]>> GetCoreResources(Package package) {
			return new Dictionary<string, IDictionary<string, byte[]>>();
		}

		public virtual byte[] GetSchemaResource(Package package, string schemaName, string cultureName,
				string managerName) {
			// Always null, whatever the arguments.
			return null;
		}

		public virtual byte[] GetCoreResource(Package package, string managerName, string cultureName) {
			return null;
		}

		#endregion

	}

	#endregion
}
