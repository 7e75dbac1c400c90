/*
 * Compiles a set of C# source files into a library assembly on disk through the CodeDom C#
 * provider. CompileSourceFiles reads two app settings through the static properties to decide on
 * debug symbols and XML documentation, and it clears old .pdb files from the output directory when
 * symbols are on. It then writes a generated AssemblyInfo.cs carrying the assembly version next to
 * the output and adds that file and every reference path to the compilation. The caller gets back
 * the provider's CompilerResults.
 */
namespace Norlelia.Core.CodeGeneration
{
	using System;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.IO;
	using System.Reflection;
	using System.Text;
	using System.Configuration;
	using global::Common.Logging;
	using Microsoft.CSharp;
	using System.Linq;
	using Norlelia.Common;

	public class CodeCompiler
	{
		#region Methods: Private

		private static readonly ILog _log = LogManager.GetLogger(typeof(CodeCompiler));

		/// <summary>
		/// A missing or empty setting, or "auto" in any case, gives false. Any other value goes
		/// through Convert.ToBoolean, so "true" or "false" in any case work and other text throws
		/// FormatException.
		/// </summary>
		private static bool IncludeDebugInformation {
			get {
				var appSetting = ConfigurationManager.AppSettings["IncludeDebugInformation"];
				if (string.IsNullOrEmpty(appSetting) || appSetting.Equals("auto", StringComparison.InvariantCultureIgnoreCase)) {
					return false;
				}
				return Convert.ToBoolean(appSetting);
			}
		}

		/// <summary>
		/// Off unless the setting is present and parses as true. There is no "auto" case here, so
		/// "auto" throws FormatException.
		/// </summary>
		private static bool IncludeXmlDocumentation {
			get {
				var appSetting = ConfigurationManager.AppSettings["IncludeXmlDocumentation"];
				return (!string.IsNullOrEmpty(appSetting) && Convert.ToBoolean(appSetting));
			}
		}

		private string GetAssemblyInfoBody(Version coreVersion) {
			var sb = new StringBuilder();
			sb.AppendLine("using System;");
			sb.AppendLine("using System.Reflection;");
			sb.AppendLine("using System.Runtime.InteropServices;");
			sb.AppendLine("[assembly: ComVisible(false)]");
			sb.AppendLine("[assembly: AssemblyCompany(\"Norlelia\")]");
			sb.AppendLine("[assembly: AssemblyProduct(\"QualeTor\")]");
			sb.AppendFormat("[assembly: AssemblyVersion(\"{0}.{1}.{2}.{3}\")]",
				coreVersion.Major,
				coreVersion.Minor,
				coreVersion.Build,
				coreVersion.Revision);
			sb.AppendFormat("[assembly: AssemblyFileVersion(\"{0}.{1}.{2}.{3}\")]",
				coreVersion.Major,
				coreVersion.Minor,
				coreVersion.Build,
				coreVersion.Revision);
			return sb.ToString();
		}

		#endregion

		#region Methods: Public

		public CompilerResults CompileSourceFiles(AssemblyName assemblyName,
			Collection<string> sourceFiles, CodeCompilerReferenceCollection references, string assemblyPath, int warningLevel) {
			// Warnings 0108 and 0114 (member hiding without "new" or "override") fail the build;
			// other warnings do not.
			// Mono's provider (Microsoft.CSharp): the Roslyn CodeDom provider starts bin\roslyn\csc.exe as a Windows program.
			var codeProvider = new CSharpCodeProvider();
			//Treat only selected compiler warnings as errors.
			//Warning numbers https://msdn.microsoft.com/en-us/library/8c7akyht.aspx
			var codeCompilerParams = new CompilerParameters {
				CompilerOptions =
					"/target:library" +
					" /warnaserror:0108,0114",
				GenerateExecutable = false,
				GenerateInMemory = false,
				OutputAssembly = assemblyPath,
				IncludeDebugInformation = IncludeDebugInformation,
				WarningLevel = warningLevel
			};
			string directory = Path.GetDirectoryName(assemblyPath);
			var additionalFiles = new Dictionary<string, string>();
			if (codeCompilerParams.IncludeDebugInformation) {
				// Every .pdb in the output directory is removed before a new one is written. Files
				// that are locked or not permitted are logged at Info and left in place, and the
				// compile still runs.
				foreach (var pdb in Directory.GetFiles(Path.Combine(directory), "*.pdb")) {
					try {
						File.Delete(pdb);
					} catch (UnauthorizedAccessException ex) {
						_log.Info(string.Format(new LocalizableString("Norlelia.Core",
								"SolutionManager.Exception.SourceFileNotDeleted"), pdb), ex);
					} catch (IOException ex) {
						_log.Info(string.Format(new LocalizableString("Norlelia.Core",
							"SolutionManager.Exception.SourceFileNotDeleted"), pdb), ex);
					}
				}
				additionalFiles.Add("pdb", "pdb");
			}
			if (IncludeXmlDocumentation) {
				additionalFiles.Add("doc", "xml");
			}
			foreach (var farOption in additionalFiles.Keys) {
				string fileName = assemblyName.Name + "_" + assemblyName.Version.ToString() + "." + additionalFiles[farOption];
				string fileFullName = Path.Combine(directory, fileName);
				codeCompilerParams.CompilerOptions += string.Format(" /{0}:\"{1}\"", farOption, fileFullName);
			}
			// Generate AssemblyInfo.cs because of using "codeCompilerParams.GenerateExecutable = false;".
			string tmp = Path.Combine(directory, "AssemblyInfo.cs");
			File.WriteAllText(tmp, GetAssemblyInfoBody(assemblyName.Version));
			// The path is added to the caller's own collection, so that collection holds
			// AssemblyInfo.cs after the call.
			sourceFiles.Add(tmp);
			foreach (var reference in references) {
				codeCompilerParams.ReferencedAssemblies.Add(reference.Path);
			}
			// Compile errors come back in the results' Errors collection rather than as
			// exceptions.
			return codeProvider.CompileAssemblyFromFile(codeCompilerParams, sourceFiles.ToArray());
		}

		#endregion
	}
}
