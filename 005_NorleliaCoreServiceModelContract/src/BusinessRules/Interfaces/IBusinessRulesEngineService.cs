namespace Norlelia.Core.ServiceModelContract.BusinessRules.Interfaces
{
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using Norlelia.Core.ServiceModelContract.BusinessRules.Request;
    using Norlelia.Core.ServiceModelContract.BusinessRules.Response;

    /// <summary>
    /// Service contract.
    /// </summary>
    [ServiceContract(Name = "BusinessRulesEngineService", Namespace = "http://Norlelia.WebApp.ServiceModel")]
    public interface IBusinessRulesEngineService
    {
        /// <summary>
        /// Returns business rules engine execute response.
        /// </summary>
        /// <param name="businessRulesRequestDto">Business rules request dto.</param>
        /// <returns>Service response.</returns>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "Execute",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.Bare)]
        BusinessRulesExecutionResponse Execute(BusinessRulesRequestDto businessRulesRequestDto);
    } // interface IBusinessRulesEngineService
} // namespace Norlelia.Core.ServiceModelContract.BusinessRules.Interfaces
