/*
 * Ninject module that maps core interfaces for translation, packages, backup, compression, design
 * mode and file access to their implementations. Plain To bindings declare no scope, so with
 * Ninject's default transient scope each resolution builds a new instance. The ToMethod bindings
 * run their lambdas at resolution time and pull connection objects from the same kernel. Those
 * objects (AppConnection, UserConnection, SystemUserConnection, IAppInfo) must therefore be
 * resolvable there. The package backup types bound at the end get their constructor dependencies
 * from the bindings above them.
 */
using Ninject;
using Ninject.Activation;
using Ninject.Modules;
using Ninject.Parameters;
using Norlelia.Common.IO;
using Norlelia.Core.Compilation;
using Norlelia.Core.Culture;
using Norlelia.Core.DB;
using Norlelia.Core.DesignMode;
using Norlelia.Core.Packages;
using Norlelia.Core.Packages.Backup;
using Norlelia.Core.Packages.Compression;
using Norlelia.Core.Packages.Composer;
using Norlelia.Core.Packages.Operations;
using Norlelia.Core.ResourceProviders;
using Norlelia.Core.SchemaResource;
using Norlelia.IO;

namespace Norlelia.Core
{
	using Norlelia.Core.Translation;
	using Norlelia.Core.Translation.Autovalue;
	using Norlelia.Core.Translation.Reader;
	using Norlelia.Core.Translation.Writer;

	internal class CoreModule : NinjectModule
	{
		public override void Load() {
			Bind<IResourceProvider>().To<ResourceProvider>();
			Bind<IResourceReadersFactory>().To<ResourceReadersFactory>();
			Bind<IResourceWritersFactory>().To<ResourceWritersFactory>();
			Bind<IResourceReader>().To<ResourceReaderResolver>();
			Bind<IResourceWriter>().To<ResourceWriterResolver>();
			Bind<IHierarchySchemaResourceReader>().To<HierarchySchemaResourceReader>();
			// KeyResolver serves four interfaces. Each interface is resolved separately, so each
			// gets its own instance.
			Bind<IKeyResolver>().To<KeyResolver>();
			Bind<IConfigurationKeyParser>().To<KeyResolver>();
			Bind<IDataKeyParser>().To<KeyResolver>();
			Bind<IAutovalueDetector>().To<AutovalueDetector>();
			Bind<IResourceKindResolver>().To<KeyResolver>();
			Bind<ICurrentUserInfo>().To<CurrentUserInfo>();
			Bind<IPackageDBInfoLoader>().To<PackageDBInfoLoader>();
			Bind<IPackageDBDeterminer>().To<PackageDBDeterminer>();
			Bind<IPackageContentChanger>().To<PackageContentChanger>();
			Bind<IDesignModeFactory>().To<DesignModeFactory>();
			Bind<ISchemaUniqueNameGenerator>().To<SchemaUniqueNameGenerator>();
			Bind<IPackageIdentifierMapper>().To<PackageIdentifierMapper>();
			Bind<ISchemaResourceInvalidator>().To<ConfigurationResourceInvalidator>();
			// Each resolution creates a new ClientUnitUtilities over the AppConnection resolved at
			// that moment.
			Bind<ICombinedSchemaGenerator>().ToMethod(context => {
				var appConection = context.Kernel.Get<AppConnection>();
				return new ClientUnitUtilities(appConection);
			});
			// Returns the provider already held by the connection's workspace rather than creating
			// one.
			Bind<ISchemaManagerProvider>().ToMethod(context => {
				var appConnection = context.Kernel.Get<AppConnection>();
				return appConnection.Workspace.SchemaManagerProvider;
			});
			Bind<IPackageHierarchyManager>().ToMethod(context => {
				var appInfo = context.Kernel.Get<IAppInfo>();
				// Package hierarchy work uses the system user connection and the workspace id from
				// IAppInfo, while rights checks below use the current UserConnection.
				var systemUserConnection = context.Kernel.Get<SystemUserConnection>();
				return new PackageHierarchyManager(systemUserConnection, appInfo.WorkspaceId, null);
			});
			Bind<IPackageComposer>().To<SimplePackageComposer>();
			Bind<IWorkspaceBuilder>().ToMethod(context => {
				var appConnection = context.Kernel.Get<AppConnection>();
				IWorkspaceBuilder workspaceBuilder = WorkspaceBuilderUtility.CreateWorkspaceBuilder(appConnection);
				return workspaceBuilder;
			});
			// PackageDBOperations serves both loading and saving, again as separate instances per
			// resolution.
			Bind<ISystemPackageLoader>().To<PackageDBOperations>();
			Bind<ISystemPackageSaver>().To<PackageDBOperations>();
			Bind<ISystemPackageManager>().To<SystemPackageManager>();
			Bind<IPackageStorageFactory>().To<PackageStorageFactory>();
			Bind<IPackageLoaderCreator>().To<PackageLoaderCreator>();
			Bind<IPackageZipInstaller>().To<PackageZipInstaller>();
			Bind<IFile>().To<FileWrapper>();
			Bind<IDirectory>().To<DirectoryWrapper>();
			Bind<IOperationRightsChecker>().ToMethod(context => {
				var userConnection = context.Kernel.Get<UserConnection>();
				// The security engine of the current user's connection acts as the rights checker.
				return userConnection.DBSecurityEngine;
			});
			Bind<IPackageZipSaver>().To<PackageZipSaver>();
			Bind<IPackageBackupManager>().To<ZipPackageBackupManager>();
			Bind<IPackageBackupRepository>().To<ZipPackageBackupRepository>();
			Bind<IPackageZipExporter>().To<PackageZipExporter>();
			Bind<IPackageArchiver>().To<ZipPackageArchiver>();
		}
	}
}
