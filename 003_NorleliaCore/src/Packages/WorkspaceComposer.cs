namespace Norlelia.Core.Packages
{
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;

	#region Class: WorkspaceComposer

	/// <summary>
	/// Makes the modules of a workspace build: one module a package that holds C# sources, depending on the modules
	/// of the packages it depends on (through packages without sources, which make no module), in the order of the
	/// package dependencies.
	/// </summary>
	internal class WorkspaceComposer : IWorkspaceComposer
	{

		#region Methods: Public

		public IEnumerable<ModuleDescriptor> Compose(PackageStorage storage) {
			var modules = new Dictionary<Package, List<ModuleDescriptor>>();
			IPackageContentProvider contentProvider = storage.GetPackageContentProvider();
			List<Package> packages = storage.Packages.ToList();
			foreach (Package package in packages.OrderByTopology().Reverse()) {
				List<ModuleDescriptor> dependencyModules = package.DependsOn.Where(modules.ContainsKey)
					.SelectMany(dependency => modules[dependency]).Distinct().ToList();
				if (!contentProvider.GetSchemasSources(package).Any()) {
					modules[package] = dependencyModules;
					continue;
				}
				var module = new ModuleDescriptor(package.Name) { NeedBuild = true };
				module.AddPackage(package);
				dependencyModules.ForEach(module.AddDependency);
				modules[package] = new List<ModuleDescriptor> { module };
			}
			return modules.Values.SelectMany(packageModules => packageModules).Distinct().ToList();
		}

		#endregion

	}

	#endregion
}
