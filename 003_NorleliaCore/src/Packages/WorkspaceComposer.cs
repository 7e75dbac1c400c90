namespace Norlelia.Core.Packages
{
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;

	#region Class: WorkspaceComposer

	/// <summary>
	/// Makes the modules of a workspace build: one module a package, depending on the modules of the
	/// packages it depends on, in the order of the package dependencies.
	/// </summary>
	internal class WorkspaceComposer : IWorkspaceComposer
	{

		#region Methods: Public

		public IEnumerable<ModuleDescriptor> Compose(PackageStorage storage) {
			var modules = new Dictionary<Package, ModuleDescriptor>();
			List<Package> packages = storage.Packages.ToList();
			foreach (Package package in packages.OrderByTopology().Reverse()) {
				var module = new ModuleDescriptor(package.Name) { NeedBuild = true };
				module.AddPackage(package);
				foreach (Package dependency in package.DependsOn) {
					ModuleDescriptor dependencyModule;
					if (modules.TryGetValue(dependency, out dependencyModule)) {
						module.AddDependency(dependencyModule);
					}
				}
				modules[package] = module;
			}
			return modules.Values.ToList();
		}

		#endregion

	}

	#endregion
}
