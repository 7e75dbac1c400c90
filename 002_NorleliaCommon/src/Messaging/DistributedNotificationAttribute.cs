using System;

namespace Norlelia.Common.Messaging
{
	/// <summary>Specifies that this notification is distributed in a web-farm.
	/// Distributed notification will be consumed by each subscriber in the distributed farm (depends on a context).
	/// </summary>
	/// <remarks>This attribute should be applied only to the msgNamedEventData copy notification message.
	/// Otherwise, executing a distributed notification handler will result in undefined behaviour.</remarks>
	/// <example>For example, two application servers in a web-farm (app-server-1 and app-server-2) are both subscribed this DistributedNotification message.
	/// Copy notification event is triggered by on app-server-1 in a specific thread.
	/// A notification handler within a web-farm will be executed in any thread on each app-server
	/// (depends on thread pool work on each app-server).
	/// Thus, copy notification handler will be consumed by both app-server-1 and app-server-2</example>.
	public class DistributedNotificationAttribute : Attribute
	{

	}
}
