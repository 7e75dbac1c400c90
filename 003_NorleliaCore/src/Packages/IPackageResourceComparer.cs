/*
 * Compares a source and a target collection of localizable values and returns the values that are
 * new, changed, or deleted. All three methods take the same source and target pair.
 */
using System.Collections.Generic;
using Norlelia.Common;
using Norlelia.Common.Json;
using Norlelia.Core.Configuration;
namespace Norlelia.Core.Packages
{
	internal interface IPackageResourceComparer
	{
		IEnumerable<SysLocalizableValue> GetNew(IEnumerable<SysLocalizableValue> source,
			IEnumerable<SysLocalizableValue> target);
		IEnumerable<SysLocalizableValue> GetChanged(IEnumerable<SysLocalizableValue> source,
			IEnumerable<SysLocalizableValue> target);
		IEnumerable<SysLocalizableValue> GetDeleted(IEnumerable<SysLocalizableValue> source,
			IEnumerable<SysLocalizableValue> target);
	}
}
