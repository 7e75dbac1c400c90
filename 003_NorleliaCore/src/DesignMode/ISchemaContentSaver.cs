/*
 * Saves schema content, mirroring the reader: a manager item's dependency collection, and a
 * schema's JS, LESS and C# content taken from caller-supplied streams.
 */
using System.IO;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.Core.Configuration;
using Norlelia.Core.Factories;
using Norlelia.Core.DB;
namespace Norlelia.Core.DesignMode
{
	public interface ISchemaContentSaver
	{
		void SaveDependencies(IManagerItem item, ClientUnitSchemaDependencyCollection dependencies);
		void SaveJs(ItemDescriptor schema, Stream content);
		void SaveLess(ItemDescriptor schema, Stream content);
		void SaveCs(ItemDescriptor schema, Stream content);
	}
}
