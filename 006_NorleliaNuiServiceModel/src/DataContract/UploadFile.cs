/*
 * Request type returning a BaseResponse, carrying query data and file-to-field data as strings
 * along with an operation type.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using ServiceStack.ServiceHost;

	using Newtonsoft.Json;

	#region Class: UploadFile

	public class UploadFile : IReturn<BaseResponse>
	{
		#region Properties: Public

		public string QueryData {
			get;
			set;
		}

		public QueryOperationType OperationType {
			get;
			set;
		}

		public string FileToFieldData {
			get;
			set;
		}

		#endregion
	}

	#endregion
}
