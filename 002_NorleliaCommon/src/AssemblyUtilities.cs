/*
 * Finds assembly files under the application base directory and reports the executing assembly's
 * version.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace Norlelia.Common {
	/// <summary>
	/// Методы-расширения для работы с сборками.
	/// </summary>
	public static class AssemblyUtilities
	{
		public static Version GetExecutingAssemblyVersion()
		{
			return Assembly.GetExecutingAssembly().GetName().Version;
		}

		public static string GetCurrentAssemblyPath(string assemblyName)
		{
			string appPath = AppDomain.CurrentDomain.BaseDirectory;
			var path = Path.Combine(appPath, $"{assemblyName}.dll");
			// If the DLL is not in the base directory, the bin subfolder path is returned without
			// checking it exists.
			if (!File.Exists(path)) {
				// model runtime environment
				path = Path.Combine(appPath, "bin", $"{assemblyName}.dll");
			}
			return path;
		}
	}

}
