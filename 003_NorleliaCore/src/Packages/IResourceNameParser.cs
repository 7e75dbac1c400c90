/*
 * Parses resource names: it finds culture and manager names in resource file names and schema and
 * manager names in directory names, and it converts between short and full manager names.
 */
using Norlelia.Common;
namespace Norlelia.Core.Packages
{
	public interface IResourceNameParser
	{
		string FindCultureNameFromResourceFileName(string fileName);
		string FindManagerNameFromCoreResourceFileName(string fileName);
		string FindSchemaNameFromDirectoryName(string directoryName);
		string FindManagerNameFromDirectoryName(string directoryName);
		string GetFullManagerName(string shortManagerName);
		string GetShortManagerName(string fullManagerName);
	}
}
