/*
 * Marks a schema parameter as an input, an output or a variable.
 */
namespace Norlelia.Core.Process
{
	public enum ProcessSchemaParameterDirection
	{
		In,
		Out,
		Variable,
	}
}
