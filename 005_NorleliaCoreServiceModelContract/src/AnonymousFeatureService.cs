/*
 * Declares a factory delegate that builds a query executor from a user connection, and a WCF
 * contract with one JSON POST operation returning feature states as a name-to-integer map.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Collections.Generic;
	using System.ServiceModel;
	using System.ServiceModel.Activation;
	using System.ServiceModel.Web;

	public delegate IDataContractQueryExecutor DataContractQueryExecutorFactory(UserConnection userConnection);

	[ServiceContract]
	public interface IAnonymousFeatureService
	{
		/// <summary>
		/// The wrapped body style puts the returned map inside an enclosing JSON object instead of
		/// sending it bare.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST",
			UriTemplate = "GetFeatureStates",
			BodyStyle = WebMessageBodyStyle.Wrapped,
			RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json)]
		Dictionary<string, int> GetFeatureStates();
	}
}
