/*
 * Two result kinds for reading data: entity or function.
 */
namespace Norlelia.Core.Process
{

	public enum ProcessReadDataResultType
	{
		Entity,
		Function
	}
}
