namespace Norlelia.Core.ServiceModelContract
{
	using System.ServiceModel;
	using System.ServiceModel.Web;

	/// <summary>
	/// Provides methods for getting message bus statistics.
	/// </summary>
	[ServiceContract(Namespace = "http://Norlelia.WebApp.ServiceModel", Name = "MessageBusManagementService")]
	public interface IMessageBusManagementService
	{
		/// <summary>
		/// Retrieves the mailbox statistics.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "GET", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
		void GetStatistics();
		
		/// <summary>
		/// Forces switching the message bus mailbox to in-memory mode.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "GET", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json)]
		void ForceInMemoryMode(bool forceInMemory);
	}
}
