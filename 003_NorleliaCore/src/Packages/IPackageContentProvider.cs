/*
 * Reads a package's content as streams and maps, and extends both the schema data provider and the
 * resource provider. For each schema it gives the metadata, named stream values, properties, and
 * the C#, JS and LESS streams. For each package it lists the schema sources as string key-value
 * pairs. It also returns reference assembly and SQL script streams from their descriptors.
 */
using Norlelia.Common;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using Norlelia.Core.DB;
using Norlelia.Core.Metadata;
using System.Xml.Schema;
using Norlelia.Core.Configuration;
namespace Norlelia.Core.Packages
{
	public interface IPackageContentProvider : IPackageDataProvider, IPackageResourceProvider
	{
		Stream GetSchemaMetaData(Package package, SchemaDescriptor schema);
		IDictionary<string, Stream> GetSchemaStreamValues(Package package, SchemaDescriptor schema);
		IEnumerable<KeyValuePair<string, string>> GetSchemasSources(Package package);
		Stream GetReferenceAssembly(Package package, AssemblyDescriptor schema);
		IDictionary<string, string> GetSchemaProperties(Package package, SchemaDescriptor schema);
		Stream GetSqlScript(Package package, SqlScriptDescriptor sqlScript);
		Stream GetSchemaCs(Package package, SchemaDescriptor schema);
		Stream GetSchemaJs(Package package, SchemaDescriptor schema);
		Stream GetSchemaLess(Package package, SchemaDescriptor schema);
	}
}
