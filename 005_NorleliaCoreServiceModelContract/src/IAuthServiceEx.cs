/*
 * Adds SSO login (POST) and logout (GET) to the auth contract; neither returns a body, and both
 * contracts share the WCF name AuthService.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System.ServiceModel;
	using System.ServiceModel.Web;

	[ServiceContract(Namespace = "http://Norlelia.WebApp.ServiceModel", Name = "AuthService")]
	public interface IAuthServiceEx : IAuthService
	{
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "SsoLogin", BodyStyle = WebMessageBodyStyle.Bare)]
		void SsoLogin();

		[OperationContract]
		[WebInvoke(Method = "GET", UriTemplate = "SsoLogout", BodyStyle = WebMessageBodyStyle.Bare)]
		void SsoLogout();
	}
}
