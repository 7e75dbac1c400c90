/*
 * WCF contract for authentication, exposed as REST endpoints that all use POST with bare bodies
 * and JSON responses. Login and DoChangePasswordLogin read an AuthToken from the request body and
 * return a LoginResponse. The workspace operations take no input and return a name array, a
 * string-to-int map or a single path.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System.Collections.Generic;
	using System.ServiceModel;
	using System.ServiceModel.Web;

	[ServiceContract(Namespace = "http://Norlelia.WebApp.ServiceModel", Name = "AuthService")]
	public interface IAuthService
	{
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json,
			UriTemplate = "Login")]
		LoginResponse Login(AuthToken token);

		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json,
			UriTemplate = "GetWorkspaces")]
		[OperationContract]
		string[] GetWorkspaces();

		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json,
			UriTemplate = "DoChangePasswordLogin")]
		LoginResponse DoChangePasswordLogin(AuthToken token);

		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json,
			UriTemplate = "GetWorkspacesData")]
		[OperationContract]
		Dictionary<string, int> GetWorkspacesData();

		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json,
			UriTemplate = "GetDefaultWorkspacePath")]
		[OperationContract]
		string GetDefaultWorkspacePath();

		/// <summary>
		/// userName is bound from the URL path segment, not the body, so a caller must escape any
		/// reserved URL characters in it.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Json,
			UriTemplate = "GenerateRecoveryPasswordLink/{userName}")]
		LoginResponse GenerateRecoveryPasswordLink(string userName);

	}
}
