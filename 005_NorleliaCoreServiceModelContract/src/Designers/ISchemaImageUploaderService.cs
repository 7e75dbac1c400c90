namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System.ServiceModel;
	using System.ServiceModel.Web;

	/// <summary>
	/// Provides web-service for image-upload actions.
	/// </summary>
	[ServiceContract(Namespace = "http://Norlelia.WebApp.ServiceModel", Name = "SchemaImageUploaderService")]
	public interface ISchemaImageUploaderService
	{
		/// <summary>
		/// Uploads image.
		/// </summary>
		/// <returns>Remote path of uploaded image.</returns>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "SaveImage",
			ResponseFormat = WebMessageFormat.Json)]
		BaseResponse UploadImage();
	}
}
