namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.ServiceModel;
	using System.ServiceModel.Web;

	/// <summary>
	/// Provides methods for working with the localization mechanism of packages.
	/// </summary>
	[ServiceContract(Namespace = "http://Norlelia.WebApp.ServiceModel", Name = "LocalizationService")]
	public interface ILocalizationService
	{

		/// <summary>
		/// Updates display strings data for provided <paramref name="packageUId"/>.
		/// </summary>
		/// <param name="packageUId">Package unique identifier.</param>
		/// <returns>Response of updating display strings.</returns>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json, UriTemplate = "LoadFromDataBindings")]
		BaseResponse LoadFromDataBindings(Guid packageUId);
	}
}
