namespace Norlelia.Nui.ServiceModel.DataContract
{
	using ServiceStack.ServiceHost;

	/// <summary>
	/// Request from client to service
	/// </summary>
	public class GetTelephonyConfig : IReturn<TelephonyConfigResponse>
	{ }
}
