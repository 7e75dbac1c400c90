// Stand-in for the vendor's message bus library (assembly Messaging.MessageBus): the run-time statistics of the bus
// that the message bus management service returns (MessageBusStatisticsResponse.Statistics).
namespace Sellezo.Messaging.MessageBus
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Counters of the message bus since its start.
	/// </summary>
	[DataContract]
	[Serializable]
	public class RuntimeStatistics
	{
	}
}
