/*
 * An in-memory IPackageContentProvider for three packages it builds itself. The constructor chains
 * the packages A, B and C, puts a base schema and its data in C, and puts a derived schema and an
 * SQL script in A. It fills _files with text contents and attaches itself as the content provider
 * of each package. Get answers a new UTF-8 MemoryStream for each call, or null when there is no
 * entry; most other members answer empty collections or null.
 */
namespace Norlelia.Tests.Packages
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Packages;

	/// <summary>
	/// Packages built in memory with their content, as a package storage would hand them over:
	/// PkgA depends on PkgB, PkgB on PkgC; PkgC holds the schema "TstAccount" with its data, PkgA a
	/// schema derived from it and an SQL script.
	/// </summary>
	internal class PackageTestContent : IPackageContentProvider
	{
		/// <summary>
		/// The keys are "package name/item name/kind", where kind is meta, cs, data or sql; the
		/// values are text contents.
		/// </summary>
		private readonly Dictionary<string, string> _files = new Dictionary<string, string>();

		/// <summary>
		/// The suffix is appended only to package names; the _files keys use package.Name, so they
		/// follow it too.
		/// </summary>
		public PackageTestContent(string suffix) {
			PackageC = new Package(Guid.NewGuid(), "TstPkgC" + suffix) { Maintainer = "Tests", PackageVersion = "1.0" };
			PackageB = new Package(Guid.NewGuid(), "TstPkgB" + suffix) { Maintainer = "Tests", PackageVersion = "1.0" };
			PackageA = new Package(Guid.NewGuid(), "TstPkgA" + suffix) { Maintainer = "Tests", PackageVersion = "1.0" };
			// These two calls give the chain A to B to C that the ordering test expects.
			PackageB.AddDependency(PackageC);
			PackageA.AddDependency(PackageB);
			BaseSchema = new SchemaDescriptor(Guid.NewGuid(), "TstAccount") { ManagerName = "EntitySchemaManager" };
			PackageC.AddSchema(BaseSchema);
			// The derived schema lives in A but its Parent is C's schema, the cross-package
			// reference that the round trip checks by identity.
			PackageA.AddSchema(new SchemaDescriptor(Guid.NewGuid(), "TstAccountPage") {
				ManagerName = "ClientUnitSchemaManager", Parent = BaseSchema
			});
			Data = new PackageSchemaDataDescriptor(Guid.NewGuid(), "TstAccountData") {
				Schema = BaseSchema, InstallType = SysPackageSchemaDataInstallType.FirstInstall
			};
			// The same two column UIds appear in the descriptor columns, the metadata JSON and the
			// data row, so all three stay consistent.
			Guid idUId = Guid.NewGuid(), nameUId = Guid.NewGuid();
			// true marks Id as the key column, which the round-trip test checks on the first
			// column.
			Data.AddColumn(new PackageSchemaDataColumnDescriptor(idUId, true) { ColumnName = "Id" });
			Data.AddColumn(new PackageSchemaDataColumnDescriptor(nameUId, false) { ColumnName = "Name" });
			PackageC.AddPackageSchemaData(Data);
			PackageA.AddSqlScript(new SqlScriptDescriptor(Guid.NewGuid(), "TstScript") {
				InstallType = SysPackageSqlScriptInstallType.AfterPackage
			});
			// The entity schema as its manager reads it (UId, A2: name, S2: data value type) and its data as
			// PackageSchemaDataUtilities reads it: one row of column UIds and values.
			_files[PackageC.Name + "/TstAccount/meta"] = ("{'MetaData':{'Schema':{'ManagerName':'EntitySchemaManager'," +
				$"'UId':'{BaseSchema.UId}','A2':'TstAccount','Columns':[" +
				$"{{'UId':'{idUId}','A2':'Id','S2':'{DataValueType.GuidDataValueTypeUId}'}}," +
				$"{{'UId':'{nameUId}','A2':'Name','S2':'{DataValueType.ShortTextDataValueTypeUId}'}}]," +
				$"'PrimaryColumnUId':'{idUId}','PrimaryDisplayColumnUId':'{nameUId}'}}}}}}").Replace('\'', '"');
			_files[PackageC.Name + "/TstAccount/cs"] = "namespace Tst { public class TstAccount { } }";
			// One row: the Id column holds RowId and the Name column holds "Row1", the value the
			// round trip searches for.
			_files[PackageC.Name + "/TstAccountData/data"] = ($"{{'PackageData':[{{'Row':[{{'SchemaColumnUId':'{idUId}'," +
				$"'Value':'{RowId}'}},{{'SchemaColumnUId':'{nameUId}','Value':'Row1'}}]}}]}}").Replace('\'', '"');
			_files[PackageA.Name + "/TstScript/sql"] = "select 1;";
			// Attaching this provider to each package lets a saver reach the contents through the
			// packages alone.
			foreach (Package package in Packages) {
				package.PackageContentProvider = this;
			}
		}

		public Package PackageA { get; }

		public Package PackageB { get; }

		public Package PackageC { get; }

		public SchemaDescriptor BaseSchema { get; }

		public PackageSchemaDataDescriptor Data { get; }

		/// <summary>
		/// The initializer runs before the constructor body, so RowId already has its value when
		/// the data file is built.
		/// </summary>
		public Guid RowId { get; } = Guid.NewGuid();

		/// <summary>
		/// Each call answers a new array in the order A, B, C.
		/// </summary>
		public IEnumerable<Package> Packages => new[] { PackageA, PackageB, PackageC };

		/// <summary>
		/// Disposing the StreamReader also disposes the stream it reads.
		/// </summary>
		public static string ReadText(Stream stream) {
			using (var reader = new StreamReader(stream)) {
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// Each call makes a new stream, so a caller can dispose it without harming later reads.
		/// </summary>
		private Stream Get(Package package, string name, string kind) {
			return _files.TryGetValue(package.Name + "/" + name + "/" + kind, out string value)
				? new MemoryStream(Encoding.UTF8.GetBytes(value)) : null;
		}

		public Stream GetSchemaMetaData(Package package, SchemaDescriptor schema) => Get(package, schema.Name, "meta");

		/// <summary>
		/// These packages carry no stream values, sources, assemblies, JS, LESS, filters,
		/// localizations or resources, so those members answer empty collections or null.
		/// </summary>
		public IDictionary<string, Stream> GetSchemaStreamValues(Package package, SchemaDescriptor schema) =>
			new Dictionary<string, Stream>();

		public IEnumerable<KeyValuePair<string, string>> GetSchemasSources(Package package) =>
			new KeyValuePair<string, string>[0];

		public Stream GetReferenceAssembly(Package package, AssemblyDescriptor schema) => null;

		public IDictionary<string, string> GetSchemaProperties(Package package, SchemaDescriptor schema) =>
			new Dictionary<string, string>();

		public Stream GetSqlScript(Package package, SqlScriptDescriptor sqlScript) => Get(package, sqlScript.Name, "sql");

		public Stream GetSchemaCs(Package package, SchemaDescriptor schema) => Get(package, schema.Name, "cs");

		public Stream GetSchemaJs(Package package, SchemaDescriptor schema) => null;

		public Stream GetSchemaLess(Package package, SchemaDescriptor schema) => null;

		public Stream GetPackageSchemaData(Package package, PackageSchemaDataDescriptor dataDescriptor) =>
			Get(package, dataDescriptor.Name, "data");

		public Stream GetPackageSchemaDataFilter(Package package, PackageSchemaDataDescriptor dataDescriptor) => null;

		public Dictionary<string, Stream> GetPackageSchemaDataLocalization(Package package,
				PackageSchemaDataDescriptor dataDescriptor) => new Dictionary<string, Stream>();

		public IDictionary<string, IDictionary<string, byte[]>> GetPackageResources(Package package) =>
			new Dictionary<string, IDictionary<string, byte[]>>();

		public IDictionary<string, IDictionary<string, byte[]>> GetCoreResources(Package package) =>
			new Dictionary<string, IDictionary<string, byte[]>>();

		public byte[] GetSchemaResource(Package package, string schemaName, string cultureName, string managerName) => null;

		public byte[] GetCoreResource(Package package, string managerName, string cultureName) => null;
	}
}
