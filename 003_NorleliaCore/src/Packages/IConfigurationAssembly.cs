/*
 * Defines an assembly built from modules: it exposes its path and module list, adds a module by
 * path, and rebuilds.
 */
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using Norlelia.Common;
using System.Resources;
using System.CodeDom;
using Microsoft.CodeDom;
using System.Collections.Generic;
using Norlelia.Core.Factories;
namespace Norlelia.Core.Packages
{
	public interface IConfigurationAssembly
	{
		string AssemblyPath { get; }
		IEnumerable<string> Modules { get; }
		void AddModule(string modulePath);
		void Rebuild();
	}
}
