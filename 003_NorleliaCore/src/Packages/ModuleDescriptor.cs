/*
 * Describes a build module made of packages and the modules it depends on, and serves as both a
 * graph node and a build item. Its build identity is an MD5 hex hash over package names, versions
 * and modification times, element timestamps and the hashes of dependency modules. That hash also
 * names the build item and the .netmodule file. The hash is computed lazily and cached, and adding
 * a new package or dependency clears the cache.
 */
namespace Norlelia.Core.Packages {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Globalization;
	using System.Linq;
	using System.Runtime.Remoting.Metadata.W3cXsd2001;
	using System.Security.Cryptography;
	using System.Text;
	using Norlelia.Common;

	[DebuggerDisplay("Name={Name}")]
	public class ModuleDescriptor : IGraphNode, IBuildItem {
		/// <summary>
		/// Hash sets, so equal items are stored once; AddPackage and AddDependency also check
		/// Contains first so that repeats keep the cached hash.
		/// </summary>
		private readonly ICollection<ModuleDescriptor> _dependsOnModules;
		private readonly ICollection<Package> _packages;
		private string _hash;

		public ModuleDescriptor(string name) {
			Name = name;
			_dependsOnModules = new HashSet<ModuleDescriptor>();
			_packages = new HashSet<Package>();
			SourcesPaths = new List<string>();
			ReferencedAssembliesPaths = new List<string>();
		}

		internal IEnumerable<string> SourcesPaths { get; set; }

		internal IEnumerable<string> ReferencedAssembliesPaths { get; set; }

		public string Name { get; private set; }

		public IEnumerable<ModuleDescriptor> DependsOnModules {
			get {
				return _dependsOnModules;
			}
		}

		public IEnumerable<Package> Packages {
			get {
				return _packages;
			}
		}

		public string Hash {
			get {
				// Computed on first access and cached until AddPackage or AddDependency resets it.
				// Dependency hashes are read recursively, so each dependency's own hash is
				// computed first.
				return _hash ?? (_hash = CalculateHash());
			}
		}

		public string ItemName {
			get {
				return Hash;
			}
		}

		public string ModuleFileName {
			get {
				return Hash + ".netmodule";
			}
		}

		public IEnumerable<IBuildItem> DependsOn {
			get {
				return _dependsOnModules;
			}
		}

		public bool NeedBuild { get; set; }

		public IGraphNode[] LinkedNodes {
			get {
				return _dependsOnModules.Cast<IGraphNode>().ToArray();
			}
		}

		private static void BuildPackageElementsHash<T>(StringBuilder sb, string elementName,
				IEnumerable<T> packageElements, Func<T, long> func) where T : Descriptor {
			// A section with no elements adds nothing, not even its label.
			if (packageElements.Any()) {
				sb.Append(elementName);
				sb.Append(":");
				// Sorting by UId makes the text independent of collection order. For example, two
				// schemas with values t1 and t2 give 'Schemas:t1,t2'.
				foreach (T element in packageElements.OrderBy(element => element.UId)) {
					sb.Append(func(element));
					sb.Append(",");
				}
				// Drops the trailing comma; at least one comma was written because the list is not
				// empty.
				sb.Length -= 1;
			}
		}

		private string CalculateHash() {
			var builder = new StringBuilder(4096);
			BuildPackageHash(builder);
			BuildDepedendsOnModulesHash(builder);
			// The text is encoded as UTF-16 before hashing, and SoapHexBinary renders the 16-byte
			// digest as hex text.
			return new SoapHexBinary(MD5.Create().ComputeHash(Encoding.Unicode.GetBytes(builder.ToString())))
				.ToString();
		}

		private void BuildPackageHash(StringBuilder sb) {
			foreach (Package package in Packages) {
				sb.AppendFormat(CultureInfo.InvariantCulture,
					"Name={0},PackageVersion='{1}',ModifiedOnUtc='{2}';",
					package.Name, package.PackageVersion, package.IntegratedModifiedOnUtc);
				BuildPackageElementsHash(sb, "Schemas", package.Schemas);
				BuildPackageElementsHash(sb, "Assemblies", package.ReferenceAssemblies);
			}
		}

		private void BuildDepedendsOnModulesHash(StringBuilder sb) {
			sb.Append("References:");
			foreach (ModuleDescriptor dependsOnModule in DependsOnModules) {
				sb.AppendFormat("ModuleHash='{0}';", dependsOnModule.Hash);
			}
		}

		private void BuildPackageElementsHash(StringBuilder sb, string elementName,
				IEnumerable<Descriptor> packageElements) {
			// Other descriptors contribute the ticks of their ModifiedOnUtc.
			BuildPackageElementsHash(sb, elementName, packageElements, element => element.ModifiedOnUtc.Ticks);
		}

		private void BuildPackageElementsHash(StringBuilder sb, string elementName,
				IEnumerable<SchemaDescriptor> packageElements) {
			// Schemas contribute the later of their source-code and metadata modification ticks,
			// so a change to either one changes the module hash.
			BuildPackageElementsHash(sb, elementName, packageElements, schema =>
				Math.Max(schema.SourceCodeModifiedOnUtc.Ticks, schema.ModifiedOnUtc.Ticks));
		}

		public void AddPackage(Package package) {
			if (_packages.Contains(package)) {
				return;
			}
			_packages.Add(package);
			_hash = null;
		}

		public void AddDependency(ModuleDescriptor moduleDescriptor) {
			// Self-references and repeated dependencies are ignored and leave the cached hash
			// intact.
			if (ReferenceEquals(moduleDescriptor, this) || _dependsOnModules.Contains(moduleDescriptor)) {
				return;
			}
			_dependsOnModules.Add(moduleDescriptor);
			_hash = null;
		}

		public void ClearDependsOnModules() {
			_dependsOnModules.Clear();
		}
	}
}
