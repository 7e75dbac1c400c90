/*
 * Writes the localizable values of one culture to a stream, and reads them back from a resource
 * stream.
 */
using System.Collections.Generic;
using System.IO;
using Norlelia.Core.Configuration;
namespace Norlelia.Core.Packages
{
	internal interface IPackageResourceSerializer
	{
		void Serialize(Stream stream, IEnumerable<SysLocalizableValue> entityCollection, string cultureName);
		IEnumerable<SysLocalizableValue> Deserialize(Stream resourceStream, string cultureName);
	}
}
