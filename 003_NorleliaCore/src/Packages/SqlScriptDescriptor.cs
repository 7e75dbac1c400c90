/*
 * Serializable descriptor of a package SQL script that is also a dependency graph node. Its linked
 * nodes are the scripts it depends on. Dependencies live in a lazily created HashSet, and
 * AddDependency ignores self-references and scripts already in the set.
 */
namespace Norlelia.Core.Packages
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;

	#endregion

	/// <summary>
	/// Describes SQL script resource in package 
	/// </summary>
	[Serializable]
	public class SqlScriptDescriptor : Descriptor, IGraphNode
	{

		#region Fields: Private

		private ICollection<SqlScriptDescriptor> _dependsOnScripts;

		#endregion

		#region Properties: Public

		public override PackageStorageObjectType Type => PackageStorageObjectType.SqlScript;

		public IGraphNode[] LinkedNodes {
			get {
				// A new array is built on every read, so callers get a snapshot of the current
				// dependencies.
				return DependsOnScripts.Cast<IGraphNode>().ToArray();
			}
		}

		public DBEngineType DBEngineType { get; set; }

		public SysPackageSqlScriptInstallType InstallType { get; set; }

		#endregion

		#region Properties: Public

		public ICollection<SqlScriptDescriptor> DependsOnScripts {
			get {
				return _dependsOnScripts ?? (_dependsOnScripts = new HashSet<SqlScriptDescriptor>());
			}
		}

		#endregion


		#region Constructors: Public

		public SqlScriptDescriptor() {
		}

		public SqlScriptDescriptor(Guid uid, string name) : base(uid, name) {
			
		}

		#endregion

		#region Methods: Public

		public void AddDependency(SqlScriptDescriptor sqlScript) {
			// A script is never added as its own dependency. Duplicates are found by the set's
			// equality checks before adding.
			if (ReferenceEquals(this, sqlScript) || DependsOnScripts.Contains(sqlScript)) {
				return;
			}
			DependsOnScripts.Add(sqlScript);
		}

		public void RemoveDependency(SqlScriptDescriptor sqlScript) {
			DependsOnScripts.Remove(sqlScript);
		}

		#endregion

	}
}
