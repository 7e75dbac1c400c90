/*
 * Links a set of module files into one library assembly, written as the assembly's name plus
 * ".dll" under the given directory. AddModule checks that each file exists and records its path
 * under a lock on the module list. Rebuild then either compiles an empty C# assembly when no
 * modules were added, or runs al.exe from the executing assembly's directory, passing the module
 * list and collecting its standard output. The public Rebuild throws
 * ConfigurationAssemblyException carrying those output lines when linking fails.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using Microsoft.CodeDom.Providers.DotNetCompilerPlatform;
	using System.Linq;
	using System.Reflection;
	using System.Security;
	using Norlelia.Common;

	#region Class: ConfigurationAssembly

	internal class ConfigurationAssembly : IConfigurationAssembly
	{

		#region Fields: Private

		private readonly AssemblyName _assemblyName;

		private readonly string _assemblyPath;
		private readonly IList<string> _modules = new List<string>();

		#endregion
		#region Constructors: Public

		public ConfigurationAssembly(AssemblyName assemblyName, string assemblyPath)
		{
			if (assemblyName == null) {
				throw new ArgumentNullException("assemblyName");
			}
			if (assemblyPath == null) {
				throw new ArgumentNullException("assemblyPath");
			}
			_assemblyName = assemblyName;
			_assemblyPath = assemblyPath;
		}

		#endregion
		#region Properties: Public

		public IEnumerable<string> Modules {
			get {
				return _modules;
			}
		}

		public string AssemblyPath {
			get {
				// For a directory "out" and an assembly named "Conf", this gives "out\Conf.dll" on
				// Windows.
				return Path.Combine(_assemblyPath, _assemblyName.Name + ".dll");
			}
		}

		#endregion
		#region Methods: Private

		private string GetRebuildProcessArguments() {
			lock(_modules) {
				// The separator closes one quote and opens the next, so with the format's outer
				// quotes ["a.mod", "b.mod"] becomes "a.mod" "b.mod" on the command line.
				string modulesString = string.Join("\" \"", _modules);
				// The output path is made absolute. The title and version come from the
				// AssemblyName passed to the constructor.
				return string.Format("/nologo /out:\"{0}\" /title:\"{1}\" /v:\"{2}\" /t:library \"{3}\"",
					Path.GetFullPath(AssemblyPath), _assemblyName.Name, _assemblyName.Version, modulesString);
			}
		}

		#endregion
		#region Methods: Public

		public void AddModule(string modulePath) {
			if(!File.Exists(modulePath)) {
				throw new FileNotFoundException(string.Format(new LocalizableString(GetType().Assembly.GetName().Name,
						"ConfigurationAssembly.Exception.ModuleFileNotFound"), modulePath));
			}
			// This takes the same lock as argument building, so the list is not changed while it
			// is being joined.
			lock (_modules) {
				_modules.Add(modulePath);
			}
		}

		private bool Rebuild(out IList<string> messages) {
			string assemblyFilePath;
			// If compiling the empty file set reports errors, control falls through to al.exe with
			// an empty module list.
			if (_modules.IsNullOrEmpty()) {
				var compilerParameters = new CompilerParameters {
					GenerateExecutable = false,
					GenerateInMemory = false,
					OutputAssembly = AssemblyPath
				};
				var provider = new CSharpCodeProvider();
				CompilerResults results = provider.CompileAssemblyFromFile(compilerParameters,
					new string[] { });
				if (results.Errors.Count == 0) {
					messages = null;
					return true;
				}
			}
			// CodeBase is a URI, and LocalPath turns it into a file path that can be used to find
			// al.exe in the same folder.
			var assemblyLocation = new Uri(Assembly.GetExecutingAssembly().CodeBase);
			assemblyFilePath = Path.Combine(Path.GetDirectoryName(assemblyLocation.LocalPath), "al.exe");
			var processStartInfo = new ProcessStartInfo {
				CreateNoWindow = true,
				UseShellExecute = false,
				RedirectStandardOutput = true,
				FileName = assemblyFilePath,
				Arguments = GetRebuildProcessArguments()
			};
			using (var process = new Process {StartInfo = processStartInfo}) {
				process.Start();
				messages = new List<string>();
				// Standard output is read to its end before WaitForExit, so the child cannot block
				// on a full redirected pipe.
				string line = process.StandardOutput.ReadLine();
				while (line != null) {
					messages.Add(line);
					line = process.StandardOutput.ReadLine();
				}
				process.WaitForExit();
				// messages holds every output line whether or not linking succeeded.
				return process.ExitCode == 0;
			}
		}

		public void Rebuild() {
			IList<string> messages;
			bool result = Rebuild(out messages);
			if (!result) {
				throw new ConfigurationAssemblyException(messages);
			}
		}

		#endregion
	}

	#endregion
}
