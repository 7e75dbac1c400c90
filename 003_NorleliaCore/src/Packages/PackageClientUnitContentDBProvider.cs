/*
 * Reads a package's client-side schema sources (JavaScript and LESS content) from the database for
 * one workspace and returns each one as a file-name and text pair. GetSchemasSources builds the
 * query with CreateSchemasContentSelect, reads it row by row, and turns each row into a pair with
 * CreateSchemaSourcePair. Results are produced lazily, so the database connection and reader stay
 * open until enumeration finishes or the enumerator is disposed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.Core.DB;
using Norlelia.Core.DesignMode;

namespace Norlelia.Core.Packages
{
	#region Class: PackageClientUnitContentDBProvider

	internal class PackageClientUnitContentDBProvider : PackageContentDBProvider
	{

		#region Constructors: Public

		public PackageClientUnitContentDBProvider(AppConnection appConnection, Guid workspaceId)
			: base(appConnection, workspaceId) {
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Joins each content row to its schema and package, keeps only the given package UId in
		/// this provider's WorkspaceId, and returns only Js and Less content.
		/// </summary>
		private Select CreateSchemasContentSelect(Package package) {
			var select = new Select(SystemUserConnection)
				.Column("SysSchemaContent", "Content").As("SchemaContent")
				.Column("SysSchemaContent", "ContentType").As("SchemaContentType")
				.Column("SysSchema", "Name").As("SchemaName")
				.From("SysSchemaContent")
					.InnerJoin("SysSchema")
						.On("SysSchemaContent", "SysSchemaId").IsEqual("SysSchema", "Id")
					.InnerJoin("SysPackage")
						.On("SysSchema", "SysPackageId").IsEqual("SysPackage", "Id")
						.And("SysPackage", "UId").IsEqual(Column.Parameter(package.UId))
						.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(WorkspaceId))
				.Where("SysSchemaContent", "ContentType").In(
						Column.Parameter(SchemaContentType.Js),
						Column.Parameter(SchemaContentType.Less));
			return select as Select;
		}

		/// <summary>
		/// The key is the schema name plus an extension chosen by content type, for example schema
		/// "Page" with Less content gives "Page.less"; any type other than Js or Less throws
		/// UnsupportedTypeException.
		/// </summary>
		private KeyValuePair<string, string> CreateSchemaSourcePair(string schemaName, SchemaContentType contentType,
			Stream data) {
			var content = data.GetContent();
			var contentExtension = string.Empty;
			switch (contentType) {
				case SchemaContentType.Js:
					contentExtension = ".js";
					break;
				case SchemaContentType.Less:
					contentExtension = ".less";
					break;
				default:
					throw new UnsupportedTypeException();
			}
			return new KeyValuePair<string, string>(schemaName + contentExtension, content);
		}

		#endregion

		#region Methods: Public

		public override IEnumerable<KeyValuePair<string, string>> GetSchemasSources(Package package) {
			var selectSchemaContent = CreateSchemasContentSelect(package);
			using (var dbExecutor = SystemUserConnection.EnsureDBConnection()) {
				using (IDataReader reader = selectSchemaContent.ExecuteReader(dbExecutor)) {
					while (reader.Read()) {
						var schemaName = reader.GetColumnValue<string>("SchemaName");
						var schemaContentType = (SchemaContentType)reader.GetColumnValue<int>("SchemaContentType");
						// The stream is disposed only after the consumer asks for the next item or
						// stops enumerating.
						using (var data = reader.GetStreamValue("SchemaContent")) {
							yield return CreateSchemaSourcePair(schemaName, schemaContentType, data);
						}
					}
				}
			}
		}

		#endregion
	}

	#endregion
}
