/*
 * Checks the package layer without the database: the dependency order a storage gives and how it
 * reports a loop, and a round trip of in-memory packages through the zip saver into one .gz
 * archive per package and back through the zip loader. It also checks that a damaged descriptor
 * and a gzip holding no package archive are refused, that a schema JS file outlives its provider,
 * and the install order of SQL scripts. Tests that touch disk work under the per-instance folder
 * _root, which Dispose deletes after each test.
 */
namespace Norlelia.Tests.Packages
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text;
	using Norlelia.Common;
	using Norlelia.Core.DesignMode;
	using Norlelia.Core.Packages;
	using Norlelia.Core.Packages.Composer;
	using Norlelia.Core.Packages.Operations;
	using Xunit;

	/// <summary>
	/// Packages without the database: dependency order, the package archives (&lt;package&gt;.gz) written by the zip
	/// saver and read back by the zip loader, and the refusal of damaged archives.
	/// </summary>
	public class PackageFileTests : IDisposable
	{
		/// <summary>
		/// The folder name is unique per instance, and xUnit builds a new instance for each test,
		/// so no two tests share files; the saver and the Directory.CreateDirectory calls create
		/// it.
		/// </summary>
		private readonly string _root = Path.Combine(Path.GetTempPath(), "norlelia-packages-" + Guid.NewGuid().ToString("N"));

		/// <summary>
		/// The zip storage the install path uses, without the application settings that pick it.
		/// </summary>
		internal class ZipStorageFactory : IPackageStorageFactory
		{
			/// <summary>
			/// The repository path is made absolute first, because the Uri constructor given only a
			/// string throws on a relative path.
			/// </summary>
			public PackageStorage GetPackageStorage(string storageDirectoryPath, string repositoryUri) =>
				new PackageZipFileStorage(storageDirectoryPath, new Uri(Path.GetFullPath(repositoryUri)));
		}

		/// <summary>
		/// Adds the packages in the order given (C, A, B in the ordering test), so a correct order
		/// can only come from the sort.
		/// </summary>
		private static PackageStorage CreateStorage(IEnumerable<Package> packages) {
			var storage = new PackageFileStorage(Path.GetTempPath());
			foreach (Package package in packages) {
				storage.Add(package, true);
			}
			return storage;
		}

		/// <summary>
		/// Deletes the folder recursively; the existence check covers tests that never created it.
		/// </summary>
		public void Dispose() {
			if (Directory.Exists(_root)) {
				Directory.Delete(_root, true);
			}
		}

		[Fact]
		public void PackageHierarchyIsOrderedAndLoopIsReported() {
			var content = new PackageTestContent(string.Empty);
			// PackageTestContent wires the dependencies A to B and B to C, but the packages go in
			// unsorted.
			PackageStorage storage = CreateStorage(new[] { content.PackageC, content.PackageA, content.PackageB });
			// The storage walks its packages in reverse topological order: a package's dependencies first.
			List<string> order = storage.GetPackagesOrderByTopology().Reverse().Select(package => package.Name).ToList();
			// Reversed, the dependency chain reads C, B, A, so each package comes after the
			// package it depends on.
			Assert.Equal(new[] { "TstPkgC", "TstPkgB", "TstPkgA" }, order);
			// The dependency C to A closes the cycle A to B, B to C and C to A.
			content.PackageC.AddDependency(content.PackageA);
			// ToList enumerates inside the lambda, so the exception is raised within Assert.Throws
			// even if the sort runs lazily.
			var loop = Assert.Throws<TopologicalSorterLoopsException<Package>>(
				() => storage.GetPackagesOrderByTopology().ToList());
			// The reported loop holds all three packages of the cycle.
			Assert.Equal(3, loop.Loop.Count());
		}

		[Fact]
		public void PackagesSavedAsZipArchivesAreLoadedBackWithSchemasAndData() {
			var content = new PackageTestContent(string.Empty);
			string zipPath = Path.Combine(_root, "zip");
			// The test packages are composed against an empty array passed as the second argument
			// before saving.
			IEnumerable<Package> composed = new SimplePackageComposer().Compose(content.Packages, new Package[0]);
			new PackageZipSaver(new ZipStorageFactory()).Save(composed, zipPath);
			Assert.Equal(new[] { "TstPkgA.gz", "TstPkgB.gz", "TstPkgC.gz" },
				Directory.GetFiles(zipPath).Select(Path.GetFileName).OrderBy(name => name).ToArray());
			// The loader reads the archives from zipPath and unpacks them into a separate
			// "unzipped" folder.
			IPackageLoader loader = new PackageLoaderCreator(new ZipStorageFactory())
				.CreatePackageLoader(zipPath, Path.Combine(_root, "unzipped"));
			// ToList loads once, so the lookups below work on the same Package objects.
			List<Package> loaded = loader.Load().ToList();
			Package packageC = loaded.Single(package => package.Name == "TstPkgC");
			Package packageA = loaded.Single(package => package.Name == "TstPkgA");
			SchemaDescriptor schema = packageC.Schemas.Single();
			Assert.Equal("EntitySchemaManager", schema.ManagerName);
			// Assert.Same requires that the parent of A's schema is the very descriptor loaded
			// into C, not an equal copy.
			Assert.Same(schema, packageA.Schemas.Single().Parent);
			Assert.Equal("TstPkgB", packageA.DependsOn.Single().Name);
			PackageSchemaDataDescriptor data = packageC.PackageData.Single();
			Assert.Same(schema, data.Schema);
			Assert.Equal(SysPackageSchemaDataInstallType.FirstInstall, data.InstallType);
			Assert.True(data.Columns.First().IsKey);
			// The content is read through the provider that the loaded package carries: the data
			// row value, the C# body and A's SQL script.
			IPackageContentProvider provider = packageC.PackageContentProvider;
			Assert.Contains("\"Row1\"", PackageTestContent.ReadText(provider.GetPackageSchemaData(packageC, data)));
			Assert.Contains("class TstAccount", PackageTestContent.ReadText(provider.GetSchemaCs(packageC, schema)));
			Assert.Equal("select 1;", PackageTestContent.ReadText(provider.GetSqlScript(packageA, packageA.SqlScripts.Single())));
		}

		[Fact]
		public void PackageFolderWithDamagedDescriptorIsRefusedByZipLoader() {
			string packagePath = Path.Combine(_root, "source", "TstBroken");
			Directory.CreateDirectory(packagePath);
			// The JSON is cut off after the UId key, so the descriptor can't be parsed.
			File.WriteAllText(Path.Combine(packagePath, "descriptor.json"), "{\"Descriptor\": {\"UId\": ");
			// ZipDirectory returns the path of the archive it wrote, and the test moves it into
			// the zip folder under the .gz name the loader reads.
			string archivePath = Norlelia.Core.Packages.CompressionUtilities.ZipDirectory(packagePath, true);
			string zipPath = Path.Combine(_root, "zip");
			Directory.CreateDirectory(zipPath);
			File.Move(archivePath, Path.Combine(zipPath, "TstBroken.gz"));
			IPackageLoader loader = new PackageLoaderCreator(new ZipStorageFactory())
				.CreatePackageLoader(zipPath, Path.Combine(_root, "unzipped"));
			// The parse failure is expected wrapped in an AggregateException.
			Assert.Throws<AggregateException>(() => loader.Load());
		}

		[Fact]
		public void ArchiveThatIsNoPackageArchiveIsRefused() {
			// The folder must exist before FileStream creates a file in it.
			Directory.CreateDirectory(_root);
			string archivePath = Path.Combine(_root, "TstNoPackage.gz");
			using (var stream = new FileStream(archivePath, FileMode.Create)) {
				using (var gzip = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Compress)) {
					// These bytes form a well-formed gzip whose unpacked content is not a package
					// folder archive, so the failure must come from UnzipDirectory, not from gzip.
					gzip.Write(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 1 }, 0, 5);
				}
			}
			Assert.Throws<InvalidDataException>(() => Norlelia.Core.Packages.CompressionUtilities.UnzipDirectory(archivePath, false));
		}

		[Fact]
		public void SchemaFileSavedIntoPackageFolderOutlivesItsProvider() {
			var provider = new FileSchemaContentProvider(_root);
			var schema = new ItemDescriptor { Name = "TstPage", PackageName = "TstPkgA" };
			using (var content = new MemoryStream(Encoding.UTF8.GetBytes("define(\"TstPage\", [], function() {});"))) {
				provider.SaveJs(schema, content);
			}

			// The provider is disposed before the read, so the assertion shows the file stays on
			// disk after the provider's lifetime.
			provider.Dispose();

			// The expected layout is root/package/Schemas/schema/schema.js.
			string filePath = Path.Combine(_root, "TstPkgA", "Schemas", "TstPage", "TstPage.js");
			Assert.Equal("define(\"TstPage\", [], function() {});", File.ReadAllText(filePath));
		}

		[Fact]
		public void SqlScriptsAreOrderedForInstallAfterTheScriptsTheyDependOn() {
			var first = new SqlScriptDescriptor(Guid.NewGuid(), "TstFirst");
			var second = new SqlScriptDescriptor(Guid.NewGuid(), "TstSecond");
			// second depends on first, yet the list below gives second first.
			second.AddDependency(first);
			Assert.Equal(new[] { first, second }, new List<SqlScriptDescriptor> { second, first }.OrderForInstall().ToArray());
			// A mutual dependency; ToList forces the ordering inside the lambda so
			// SqlScriptLoopsException surfaces within Assert.Throws.
			first.AddDependency(second);
			Assert.Throws<SqlScriptLoopsException>(() => new List<SqlScriptDescriptor> { second, first }.OrderForInstall().ToList());
		}
	}
}
