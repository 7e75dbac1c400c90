namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.ServiceModel;
	using System.ServiceModel.Web;
	using Norlelia.Core.ServiceModelContract.Designers;

	/// <summary>
	/// Provides methods for meta items source code.
	/// </summary>
	[ServiceContract(Namespace = "http://Norlelia.WebApp.ServiceModel", Name = "MetaItemSourceCodeService")]
	public interface IMetaItemSourceCodeService
	{

		#region Methods: Public

		/// <summary>
		/// Gets source code in object fore code editor component.
		/// </summary>
		/// <param name="schemaUId">Meta item unique identifier.</param>
		/// <returns>Schema source code in code editor json format.</returns>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json,
			BodyStyle = WebMessageBodyStyle.WrappedRequest, UriTemplate = "GetSourceCode")]
		DesignerResponse<SourceCodeSchemaDesignSchemaDto> GetSourceCode(Guid schemaUId);

		#endregion
	}
}
