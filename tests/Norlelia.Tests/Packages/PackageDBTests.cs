/*
 * Moves packages between the workspace database, a folder and zip archives, installs them from an
 * uploaded zip, and backs them up and restores them. Each test gets its own temporary folder and
 * name suffix. PackageTestContent builds three packages whose names end with that suffix, and
 * FindTestPackages picks them out of the workspace. Dispose clears the workspace build, marks the
 * suffixed packages deleted and saves that, drops the TstAccount table, and deletes the folder.
 */
namespace Norlelia.Tests.Packages
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.IO.Compression;
	using System.Linq;
	using log4net.Appender;
	using log4net.Layout;
	using log4net.Repository.Hierarchy;
	using Norlelia.Common.IO;
	using Norlelia.Core;
	using Norlelia.Core.Compilation;
	using Norlelia.Core.DB;
	using Norlelia.Core.Packages;
	using Norlelia.Core.Packages.Backup;
	using Norlelia.Core.Packages.Composer;
	using Norlelia.Core.Packages.Extraction;
	using Norlelia.Core.Packages.Operations;
	using Xunit;

	/// <summary>
	/// Packages in the workspace database (WebApp/db/40-packages.sql) through the system user connection that the
	/// start creates (WebApp/Web.config): saved from the database storage to a folder and to zip
	/// archives and read back, installed from an uploaded zip the way the package installer service does, backed up
	/// and restored. Package names carry a unique suffix; the packages and the table of their entity schema are
	/// removed afterwards.
	/// </summary>
	public class PackageDBTests : IDisposable
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so each test writes under its own temporary
		/// folder.
		/// </summary>
		private readonly string _root = Path.Combine(Path.GetTempPath(), "norlelia-packages-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Packages whose names end with this suffix are the ones this test created.
		/// </summary>
		private readonly string _suffix = Guid.NewGuid().ToString("N").Substring(0, 8);

		private static AppConnection App => TestApp.AppConnection;

		private static PackageInstallOptions CreateInstallOptions() => PackageInstallOptions.Default;

		/// <summary>
		/// The program's package operations, with its bindings (CoreApiContainer).
		/// </summary>
		private static PackageDBOperations CreateDBOperations() {
			// The operations use the program's own bindings from CoreApiContainer.
			return new PackageDBOperations(App, CoreApiContainer.Resolve<ICombinedSchemaGenerator>(),
				CoreApiContainer.Resolve<ISchemaManagerProvider>(), CoreApiContainer.Resolve<IWorkspaceBuilder>());
		}

		private static SystemPackageManager CreateSystemPackageManager() {
			PackageDBOperations operations = CreateDBOperations();
			// One operations object fills both operation parameters.
			return new SystemPackageManager(operations, operations, new SimplePackageComposer());
		}

		/// <summary>
		/// A fresh storage loaded each time, so the result reflects the database as it is now.
		/// </summary>
		private PackageDBStorage LoadTestPackages() {
			var storage = new PackageDBStorage(App, App.WorkspaceId);
			storage.Load();
			return storage;
		}

		private List<Package> FindTestPackages(PackageStorage storage) {
			return storage.Packages.Where(package => package.Name.EndsWith(_suffix)).ToList();
		}

		private void SaveToDB(PackageTestContent content) {
			var storage = new PackageDBStorage(App, App.WorkspaceId) { PackageInstallOptions = CreateInstallOptions() };
			// Packages go through the composer before being added, as on every save path in this
			// class.
			foreach (Package package in new SimplePackageComposer().Compose(content.Packages, new Package[0])) {
				storage.Add(package, true);
			}
			// The packages' content comes from the test content, and a failed save reports every
			// item error in the assertion message.
			bool saved = storage.Save(content);
			Assert.True(saved, string.Join(Environment.NewLine, storage.ItemErrors.Select(error => error.Exception.Message)));
		}

		private string SaveZipArchives(IEnumerable<Package> packages, string name) {
			string path = Path.Combine(_root, name);
			new PackageZipSaver(new PackageFileTests.ZipStorageFactory())
				.Save(new SimplePackageComposer().Compose(packages, new Package[0]), path);
			return path;
		}

		/// <summary>
		/// Runs after each test: it clears the build state, deletes the test's packages by marking
		/// them Deleted and saving the storage, drops the table their entity schema created, and
		/// removes the temporary folder.
		/// </summary>
		public void Dispose() {
			WorkspaceBuildPackage.ClearBuild();
			PackageDBStorage storage = LoadTestPackages();
			List<Package> testPackages = FindTestPackages(storage);
			testPackages.ForEach(package => package.State = PackageStorageObjectState.Deleted);
			storage.Save(storage.GetPackageContentProvider());
			new CustomQuery(TestApp.UserConnection, "DROP TABLE IF EXISTS \"TstAccount\"").Execute();
			if (Directory.Exists(_root)) {
				Directory.Delete(_root, true);
			}
		}

		[Fact]
		public void PackagesSavedFromDBToFolderAndZipAreLoadedBack() {
			var content = new PackageTestContent(_suffix);
			SaveToDB(content);
			PackageDBStorage dbStorage = LoadTestPackages();
			List<Package> dbPackages = FindTestPackages(dbStorage);
			// PackageTestContent holds three packages.
			Assert.Equal(3, dbPackages.Count);
			string folderPath = Path.Combine(_root, "folder");
			var fileStorage = new PackageFileStorage(folderPath);
			foreach (Package package in new SimplePackageComposer().Compose(dbPackages, new Package[0])) {
				fileStorage.Add(package, true);
			}
			// The folder copy is written with content read from the database storage.
			Assert.True(fileStorage.Save(dbStorage.GetPackageContentProvider()));
			// The zip saver reads schema and data content through each package's provider, so it
			// is pointed at the database here.
			dbPackages.ForEach(package => package.PackageContentProvider = dbStorage.GetPackageContentProvider());
			string zipPath = SaveZipArchives(dbPackages, "zip");
			var fromFolder = new PackageFileStorage(folderPath);
			fromFolder.Load();
			List<Package> fromZip = new PackageLoaderCreator(new PackageFileTests.ZipStorageFactory())
				.CreatePackageLoader(zipPath, Path.Combine(_root, "unzipped")).Load().ToList();
			// Both the folder load and the zip load must give the same shape. Package C holds
			// TstAccount and its data, package A's schema has C's schema as Parent (the same
			// instance), and the data refers to that schema. Packages loaded from the folder
			// without a provider fall back to a file provider on the folder.
			foreach (IEnumerable<Package> loaded in new[] { fromFolder.Packages, fromZip }) {
				Package packageC = loaded.Single(package => package.UId == content.PackageC.UId);
				Package packageA = loaded.Single(package => package.UId == content.PackageA.UId);
				SchemaDescriptor schema = packageC.Schemas.Single();
				Assert.Equal("TstAccount", schema.Name);
				Assert.Same(schema, packageA.Schemas.Single().Parent);
				PackageSchemaDataDescriptor data = packageC.PackageData.Single();
				Assert.Same(schema, data.Schema);
				IPackageContentProvider provider = packageC.PackageContentProvider
					?? new PackageContentFileProvider(folderPath);
				Assert.Contains("\"Row1\"", PackageTestContent.ReadText(provider.GetPackageSchemaData(packageC, data)));
				Assert.Contains("TstAccount", PackageTestContent.ReadText(provider.GetSchemaMetaData(packageC, schema)));
			}
		}

		[Fact]
		public void PackageZipIsInstalledIntoWorkspaceWithLogFileAndBrokenZipIsRefused() {
			var content = new PackageTestContent(_suffix);
			string uploadPath = Path.Combine(_root, "Packages.zip");
			// Package archives are saved into an "upload" folder, and that folder is zipped again
			// into a single upload file.
			ZipFile.CreateFromDirectory(SaveZipArchives(content.Packages, "upload"), uploadPath);
			string logPath = Path.Combine(_root, "install.log");
			// A file appender on the "InstallZipPackage" logger records the install. The
			// repository is marked configured so that messages are written, and the final check
			// needs a non-empty log.
			var appender = new FileAppender { File = logPath, AppendToFile = true, Layout = new PatternLayout("%message%newline") };
			appender.ActivateOptions();
			var repository = (Hierarchy)log4net.LogManager.GetRepository();
			var logger = (Logger)repository.GetLogger("InstallZipPackage");
			logger.AddAppender(appender);
			repository.Configured = true;
			try {
				var extractor = new DefaultPackageExtractor(IOFactory.Instance.GetDirectoryWrapper(),
					IOFactory.Instance.GetFileWrapper());
				var installer = new PackageZipInstaller(new PackageLoaderCreator(new PackageFileTests.ZipStorageFactory()),
					CreateSystemPackageManager(), IOFactory.Instance.GetDirectoryWrapper());
				string unzipPath = Path.Combine(_root, "unzip");
				extractor.Extract(uploadPath, unzipPath);
				// The installed UIds must be exactly the UIds of the content's packages, in any
				// order.
				Assert.True(installer.Install(unzipPath, Path.Combine(_root, "repository"), CreateInstallOptions()));
				Assert.Equal(content.Packages.Select(package => package.UId).OrderBy(uid => uid),
					installer.InstalledPackageUIds.OrderBy(uid => uid));
				Package installed = FindTestPackages(LoadTestPackages()).Single(package => package.UId == content.PackageC.UId);
				Assert.Equal("TstAccount", installed.Schemas.Single().Name);
				Assert.Equal("TstAccountData", installed.PackageData.Single().Name);
				// The data row with content.RowId must now be in the TstAccount table, which shows
				// the package data was installed.
				Assert.Equal("Row1", ((Select)new Select(TestApp.UserConnection).Column("Name").From("TstAccount")
					.Where("Id").IsEqual(Column.Parameter(content.RowId))).ExecuteScalar<string>());
				string brokenPackagePath = Path.Combine(_root, "broken", "TstBroken" + _suffix);
				Directory.CreateDirectory(brokenPackagePath);
				// The descriptor breaks off after "UId", so its JSON cannot be read, and
				// installing this package must throw AggregateException.
				File.WriteAllText(Path.Combine(brokenPackagePath, "descriptor.json"), "{\"Descriptor\": {\"UId\": ");
				Norlelia.Core.Packages.CompressionUtilities.ZipDirectory(brokenPackagePath, true);
				string brokenUploadPath = Path.Combine(_root, "Broken.zip");
				ZipFile.CreateFromDirectory(Path.Combine(_root, "broken"), brokenUploadPath);
				// Extracted into the same unzip path as the good upload before the second install.
				extractor.Extract(brokenUploadPath, unzipPath);
				Assert.Throws<AggregateException>(() =>
					installer.Install(unzipPath, Path.Combine(_root, "repository"), CreateInstallOptions()));
			} finally {
				// The appender is removed in the finally block so that later logging is not
				// written to this file. Closing it flushes the log before the length check.
				logger.RemoveAppender(appender);
				appender.Close();
			}
			Assert.True(new FileInfo(logPath).Length > 0);
		}

		[Fact]
		public void PackageSetZipWithFolderEntryIsExtracted() {
			// A zip of a folder tree, as zip tools make it, holds an entry for the folder itself.
			Directory.CreateDirectory(_root);
			// The zip has an explicit "Packages/" folder entry and one file inside that folder.
			// Extraction must put that file directly under unzipPath.
			string uploadPath = Path.Combine(_root, "Folders.zip");
			using (ZipArchive archive = ZipFile.Open(uploadPath, ZipArchiveMode.Create)) {
				archive.CreateEntry("Packages/");
				using (var writer = new StreamWriter(archive.CreateEntry("Packages/TstA" + _suffix + ".gz").Open())) {
					writer.Write("package");
				}
			}
			string unzipPath = Path.Combine(_root, "unzip");

			new DefaultPackageExtractor(IOFactory.Instance.GetDirectoryWrapper(), IOFactory.Instance.GetFileWrapper())
				.Extract(uploadPath, unzipPath);

			Assert.Equal(new[] { "TstA" + _suffix + ".gz" }, Directory.GetFiles(unzipPath).Select(Path.GetFileName));
		}

		[Fact]
		public void PackageChangedByInstallIsRestoredFromBackup() {
			var content = new PackageTestContent(_suffix);
			SaveToDB(content);
			// The changed copy keeps the data as stored, so the install changes only the description and the schema.
			content.Data.ModifiedOnUtc = FindTestPackages(LoadTestPackages())
				.Single(package => package.UId == content.PackageC.UId).PackageData.Single().ModifiedOnUtc;
			// Description, schema caption and dates are changed, and only package C is zipped as
			// the changed copy to install.
			content.PackageC.Description = "Changed";
			content.BaseSchema.Caption = "Changed";
			content.BaseSchema.ModifiedOnUtc = DateTime.UtcNow.AddDays(1);
			content.PackageC.ModifiedOnUtc = DateTime.UtcNow.AddDays(1);
			string changedPath = SaveZipArchives(new[] { content.PackageC }, "changed");
			var loaderCreator = new PackageLoaderCreator(new PackageFileTests.ZipStorageFactory());
			var directory = IOFactory.Instance.GetDirectoryWrapper();
			// The backup manager, installer and repository share one loader creator and directory
			// wrapper.
			var backupManager = new ZipPackageBackupManager(CreateDBOperations(), new SimplePackageComposer(),
				new ZipPackageBackupRepository(new PackageZipSaver(new PackageFileTests.ZipStorageFactory()),
					IOFactory.Instance.GetFileWrapper(), directory, loaderCreator),
				loaderCreator, directory, CreateSystemPackageManager());
			string backupPath = Path.Combine(_root, "backup");
			// The backup is taken from the database copies of the packages in the changed zip, so
			// the backup holds a .gz file named after package C.
			backupManager.CreateBackup(changedPath, Path.Combine(_root, "temp"), backupPath);
			Assert.True(File.Exists(Path.Combine(backupPath, content.PackageC.Name + ".gz")));
			var installer = new PackageZipInstaller(loaderCreator, CreateSystemPackageManager(), directory);
			Assert.True(installer.Install(changedPath, Path.Combine(_root, "repository"), CreateInstallOptions()));
			// Reloads from the database on each call, so the two checks below see the state after
			// the install and after the restore.
			Func<Package> findPackageC = () => FindTestPackages(LoadTestPackages())
				.Single(package => package.UId == content.PackageC.UId);
			Assert.Equal("Changed", findPackageC().Description);
			// The restore must succeed and bring back the description stored before the install.
			Assert.True(backupManager.RestoreFromBackup(backupPath));
			Assert.NotEqual("Changed", findPackageC().Description);
		}
	}
}
