namespace Norlelia.WebApp.ServiceModel
{
	using System.Web;
	using Newtonsoft.Json;
	using Norlelia.Core;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Nui.ServiceModel.ServiceBase;

	#region Class: HealthCheckServiceHandler

	/// <summary>
	/// Serves ServiceModel/HealthCheckService.svc/GetHealthStatus: the status of <see cref="HealthCheckService"/>,
	/// which checks through the system user connection of the program's start, as JSON; 503 when it does not pass.
	/// </summary>
	public class HealthCheckServiceHandler : IHttpHandler
	{

		#region Properties: Public

		public bool IsReusable => true;

		#endregion

		#region Methods: Public

		public void ProcessRequest(HttpContext context) {
			if (!context.Request.Path.EndsWith("/GetHealthStatus")) {
				context.Response.StatusCode = 404;
				return;
			}
			var appConnection = (AppConnection)context.Application["AppConnection"];
			var service = new HealthCheckService((SystemUserConnection)appConnection.SystemUserConnection);
			HealthCheckResponse status = service.GetHealthStatus();
			if (!service.IsSuccess(status)) {
				context.Response.StatusCode = 503;
			}
			context.Response.ContentType = "application/json";
			context.Response.Write(JsonConvert.SerializeObject(status));
		}

		#endregion

	}

	#endregion

}
