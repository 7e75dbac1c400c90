/*
 * Splits resource file names and directory names into name, manager and culture parts. It also
 * converts between short and full manager names by adding or removing the SchemaManager suffix.
 */
namespace Norlelia.Core.Packages
{
	#region Using Directives

	using System.Text.RegularExpressions;

	#endregion

	/// <summary>
	/// Provides methods for extracting resource name from full resource path.
	/// <see cref="IResourceNameParser"/>
	/// </summary>
	internal class ResourceNameParser : IResourceNameParser
	{

		#region Fields: Private

		private const string ManagerNamePostfix = "SchemaManager";

		/// <summary>
		/// Culture is the dot-free segment before the final extension, and Name is the run before
		/// it. For example, "Main.en-US.xml" gives Name "Main" and Culture "en-US". Both finders
		/// return an empty string when there is no match.
		/// </summary>
		private static readonly Regex _cultureFromCoreRecourceFileName =
			new Regex(@"(?<Name>[\w+\.]+)\.(?<Culture>[^\.]+)\.\w+$");

		#endregion

		#region Method: Public

		public string FindCultureNameFromResourceFileName(string fileName) {
			Match match = _cultureFromCoreRecourceFileName.Match(fileName);
			if (!match.Success) {
				return string.Empty;
			}
			return match.Groups["Culture"].Value;
		}

		public string FindManagerNameFromCoreResourceFileName(string fileName) {
			Match match = _cultureFromCoreRecourceFileName.Match(fileName);
			if (!match.Success) {
				return string.Empty;
			}
			return match.Groups["Name"].Value;
		}
		
		/// <summary>
		/// Returns the text before the first dot, or the whole name if it has no dot: "Account.Sys"
		/// gives "Account".
		/// </summary>
		public string FindSchemaNameFromDirectoryName(string directoryName) {
			string schemaNameDirectory;
			if (directoryName.Contains(".")) {
				schemaNameDirectory = directoryName.Split('.')[0];
			} else {
				schemaNameDirectory = directoryName;
			}
			return schemaNameDirectory;
		}

		/// <summary>
		/// Returns the second dot-separated segment ("Account.Sys" gives "Sys"), or an empty string
		/// if there is no dot.
		/// </summary>
		public string FindManagerNameFromDirectoryName(string directoryName) {
			string managerNameDirectory = string.Empty;
			if (directoryName.Contains(".")) {
				managerNameDirectory = directoryName.Split('.')[1];
			}
			return managerNameDirectory;
		}

		public string GetFullManagerName(string shortManagerName) {
			return shortManagerName + ManagerNamePostfix;
		}

		public string GetShortManagerName(string fullManagerName) {
			// Replace removes every occurrence of the suffix: "EntitySchemaManager" gives
			// "Entity".
			return fullManagerName.Replace(ManagerNamePostfix, string.Empty);
		}

		#endregion

	}
}
