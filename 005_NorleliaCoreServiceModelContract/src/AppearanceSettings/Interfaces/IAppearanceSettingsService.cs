namespace Norlelia.Core.ServiceModelContract.AppearanceSettings.Interfaces
{
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using Norlelia.Core.ServiceModelContract.AppearanceSettings.Modals;

    /// <summary>
    /// Service contract.
    /// </summary>
    [ServiceContract(Name = "AppearanceSettingsService", Namespace = "http://Norlelia.WebApp.ServiceModel")]
    public interface IAppearanceSettingsService
    {
        /// <summary>
        /// Returns appearance settings for current user.
        /// </summary>
        /// <param name="request">Request.</param>
        /// <returns>Service response.</returns>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "GetAppearanceSettings",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.Bare)]
        ValueResponse<AppearanceSettingsDto> GetAppearanceSettings(GetAppearanceSettingsRequest request);
    } // interface IAppearanceSettingsService
} // namespace Norlelia.Core.ServiceModelContract.AppearanceSettings.Interfaces
