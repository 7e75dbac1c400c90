namespace Norlelia.Core.ServiceModelContract.RelatedPages.Interfaces
{
	using System.ServiceModel;
	using System.ServiceModel.Web;
	using Norlelia.Core.ServiceModelContract.Designers;
	using Norlelia.Core.ServiceModelContract.RelatedPages.Models;

	/// <summary>
	/// Provide methods to work with related pages in the system.
	/// </summary>
	[ServiceContract(Namespace = "http://Norlelia.WebApp.ServiceModel", Name = "RelatedPagesService")]
	public interface IRelatedPagesService
	{
		/// <summary>
		/// Returns related pages to the entity schema.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "GetEntityRelatedPages", RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
		ListResponse<EntityRelatedPageDto> GetEntityRelatedPages();
	}
}
