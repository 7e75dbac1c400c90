/*
 * Records history for a new record in a package and schema, and uninstalls a package's data.
 */
using System;
namespace Norlelia.Core.Packages
{
	internal interface IPackageDataHistoryUtilities
	{
		void SaveNewRecordHistory(Guid recordId, Guid packageId, Guid schemaUId);
		void UninstallPackageData(Guid packageId);
	}
}
