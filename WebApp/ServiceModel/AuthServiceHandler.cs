namespace Norlelia.WebApp.ServiceModel
{
	using System;
	using System.IO;
	using System.Web;
	using System.Web.Security;
	using System.Web.SessionState;
	using Newtonsoft.Json;
	using Norlelia.Core;
	using Norlelia.Core.ServiceModelContract;

	#region Class: AuthServiceHandler

	/// <summary>
	/// Serves ServiceModel/AuthService.svc/{operation} over HTTP with JSON bodies, as the contract's WebInvoke
	/// attributes describe, by calling <see cref="AuthService"/>. Mono's WCF host gives a service no HttpContext,
	/// which the sign-in needs for the session, so the program answers the contract through this handler.
	/// </summary>
	public class AuthServiceHandler : IHttpHandler, IRequiresSessionState
	{

		#region Properties: Public

		public bool IsReusable => true;

		#endregion

		#region Methods: Private

		/// <summary>
		/// Answers a login as the clients read it: a refused one with 401 and the response as body; a granted one
		/// with the workspace path in Location, the user's culture in X-Norlelia-UserCulture and the forms ticket
		/// (user data: <see cref="AuthData"/>, which CultureUtilities reads back) that lets the user past the
		/// services' sign-in (Web.config).
		/// </summary>
		private static LoginResponse AnswerLogin(HttpContext context, LoginResponse response) {
			if (response.Code != (int)LoginResponseCode.Success) {
				context.Response.StatusCode = 401;
				// The refusal itself, not the forms sign-in redirect that a 401 gets otherwise.
				context.Response.SuppressFormsAuthenticationRedirect = true;
			} else {
				var userConnection = (UserConnection)context.Session["UserConnection"];
				context.Response.AddHeader("Location", "/0");
				context.Response.AddHeader("X-Norlelia-UserCulture", userConnection.CurrentUser.Culture.Name);
				var authData = new AuthData {
					UserName = userConnection.CurrentUser.Name,
					WorkspaceName = userConnection.Workspace.Name,
					UserCulture = userConnection.CurrentUser.Culture
				};
				var ticket = new FormsAuthenticationTicket(1, authData.UserName, DateTime.Now,
					DateTime.Now.AddMinutes(context.Session.Timeout), false, authData.ToString());
				context.Response.Cookies.Add(new HttpCookie(FormsAuthentication.FormsCookieName,
					FormsAuthentication.Encrypt(ticket)));
			}
			return response;
		}

		private static T ReadBody<T>(HttpRequest request) {
			using (var reader = new StreamReader(request.InputStream)) {
				return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
			}
		}

		#endregion

		#region Methods: Public

		public void ProcessRequest(HttpContext context) {
			var service = new AuthService();
			string operation = context.Request.Path.Substring(context.Request.Path.LastIndexOf('/') + 1);
			object result;
			switch (operation) {
				case "Login":
					result = AnswerLogin(context, service.Login(ReadBody<AuthToken>(context.Request)));
					break;
				case "DoChangePasswordLogin":
					result = AnswerLogin(context, service.DoChangePasswordLogin(ReadBody<AuthToken>(context.Request)));
					break;
				case "GetWorkspaces":
					result = service.GetWorkspaces();
					break;
				case "GetWorkspacesData":
					result = service.GetWorkspacesData();
					break;
				case "GetDefaultWorkspacePath":
					result = service.GetDefaultWorkspacePath();
					break;
				default:
					context.Response.StatusCode = 404;
					return;
			}
			context.Response.ContentType = "application/json";
			context.Response.Write(JsonConvert.SerializeObject(result));
		}

		#endregion

	}

	#endregion

}
