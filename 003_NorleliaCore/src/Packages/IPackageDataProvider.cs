/*
 * Supplies a package's stored schema data for each data descriptor: the data stream, the filter
 * stream, and a dictionary of localization streams keyed by string. IPackageContentProvider
 * extends this interface together with the resource provider.
 */
using Norlelia.Common;
using Norlelia.Core.Factories;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using Norlelia.Core.DB;
using Norlelia.Core.Entities;
using Norlelia.Core.Metadata;
using System.Xml.Schema;
using Norlelia.Common.Json;
using Norlelia.Core.Configuration;
namespace Norlelia.Core.Packages
{
	public interface IPackageDataProvider
	{
		Stream GetPackageSchemaData(Package package, PackageSchemaDataDescriptor dataDescriptor);
		Stream GetPackageSchemaDataFilter(Package package, PackageSchemaDataDescriptor dataDescriptor);
		Dictionary<string, Stream> GetPackageSchemaDataLocalization(Package package,
			PackageSchemaDataDescriptor dataDescriptor);
	}
}
