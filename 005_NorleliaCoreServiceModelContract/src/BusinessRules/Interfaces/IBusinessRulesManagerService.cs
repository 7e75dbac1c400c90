namespace Norlelia.Core.ServiceModelContract.BusinessRules.Interfaces
{
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using Norlelia.Core.ServiceModelContract.BusinessRules.Request;
    using Norlelia.Core.ServiceModelContract.BusinessRules.Response;

    /// <summary>
    /// Service contract.
    /// </summary>
    [ServiceContract(Name = "BusinessRulesManagerService", Namespace = "http://Norlelia.WebApp.ServiceModel")]
    public interface IBusinessRulesManagerService 
    {
        /// <summary>
        /// Returns business rules manager response.
        /// </summary>
        /// <param name="businessRulesRequest">Business rules request.</param>
        /// <returns>Service response.</returns>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "GetBusinessRules",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.Bare)]
        BusinessRulesResponse GetBusinessRules(GetBusinessRulesRequest businessRulesRequest);
    } // interface IBusinessRulesManagerService
} // namespace Norlelia.Core.ServiceModelContract.BusinessRules.Interfaces
