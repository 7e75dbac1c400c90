namespace Norlelia.Core.ServiceModelContract.TimelineEntity.Interfaces;

using System.ServiceModel;
using System.ServiceModel.Web;
using Norlelia.Core.ServiceModelContract.Designers;
using Norlelia.Core.ServiceModelContract.TimelineEntity.Models;

/// <summary>
/// Provide methods to operate with timeline entity in the system.
/// </summary>
[ServiceContract(Namespace = "http://Norlelia.WebApp.ServiceModel", Name = "TimelineEntityService")]
public interface ITimelineEntityService {
	/// <summary>
	/// Returns timeline entity to the specific schema.
	/// </summary>
	[OperationContract]
	[WebInvoke(Method = "POST", UriTemplate = "GetTimelineEntities", RequestFormat = WebMessageFormat.Json,
		ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
	ListResponse<TimelineEntityDto> GetTimelineEntities(GetTimelineEntitiesRequest request);
}
