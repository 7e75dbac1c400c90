namespace Norlelia.Nui.ServiceModel.ServiceBase
{
	using System.ServiceModel;
	using Norlelia.Nui.ServiceModel.DataContract;

	/// <summary>
	/// Service contract to check the status of the service.
	/// </summary>
	[ServiceContract]
	public interface IHealthCheckService
	{
		/// <summary>
		/// Gets the status of the service.
		/// </summary>
		/// <returns>Service status <see cref="HealthCheckResponse"/></returns>
		[OperationContract]
		HealthCheckResponse GetHealthStatus();

		/// <summary>
		/// Determines whether service response is valid
		/// </summary>
		/// <param name="status">Service response <see cref="HealthCheckResponse"/></param>
		/// <returns><b>true</b> if success; otherwise <b>false</b></returns>
		bool IsSuccess(HealthCheckResponse status);
	}
}
