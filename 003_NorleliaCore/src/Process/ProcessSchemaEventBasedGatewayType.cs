/*
 * Lists the behaviours an event-based gateway can take: default, parallel or exclusive.
 */
namespace Norlelia.Core.Process
{
	public enum ProcessSchemaEventBasedGatewayType
	{
		Default,
		Parallel,
		Exclusive,
	}
}
