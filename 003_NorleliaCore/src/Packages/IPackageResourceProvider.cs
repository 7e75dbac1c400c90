/*
 * Reads package resources as bytes: whole sets for a package or its core, as nested dictionaries
 * of strings to string-keyed byte arrays. It also reads one schema resource or one core resource
 * by manager and culture name.
 */
using System.Collections.Generic;
using Norlelia.Common;
namespace Norlelia.Core.Packages
{
	public interface IPackageResourceProvider
	{
		IDictionary<string, IDictionary<string, byte[]>> GetPackageResources(Package package);
		IDictionary<string, IDictionary<string, byte[]>> GetCoreResources(Package package);
		byte[] GetSchemaResource(Package package, string schemaName, string cultureName, string managerName);
		byte[] GetCoreResource(Package package, string managerName, string cultureName);
	}
}
