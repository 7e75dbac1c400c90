using System.Runtime.Serialization;
using Sellezo.Messaging.MessageBus;

namespace Norlelia.Core.ServiceModelContract
{
	using System;

	/// <summary>
	/// Represents response of a message bus statistics request.
	/// </summary>
	[DataContract]
	[Serializable]
	public class MessageBusStatisticsResponse : BaseResponse
	{
		/// <summary>
		/// Runtime statistics of the message bus.
		/// </summary>
		[DataMember(Name = "statistics")]
		public RuntimeStatistics Statistics { get; set; }

		/// <example>
		/// Property is ignored for <see cref="DataMemberAttribute"/>, so it'll be always initialized to <c>null</c> through deserialization.
		/// </example>
		[IgnoreDataMember]
		[Obsolete("8.2.3 | Property is not in use and will be removed in upcoming releases")]
		public string NodeIpAddress { get; set; }
	}
}
