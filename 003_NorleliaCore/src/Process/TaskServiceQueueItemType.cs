/*
 * Lists the kinds of task service queue items: start, terminate, execute, completed, failed and
 * gateway condition checks.
 */
namespace Norlelia.Core.Process 
{
	using System;

	[Serializable]
	public enum TaskServiceQueueItemType
	{
		Start,
		Terminate,
		Execute,
		Completed,
		Failed,
		CheckGatewayConditions,
	}
}
