/*
 * Creates a Process from a schema manager item.
 */
namespace Norlelia.Core.Process
{
	using Norlelia.Core;

	interface IProcessFactory
	{
		Process Create(ISchemaManagerItem managerItem);
	}
}
