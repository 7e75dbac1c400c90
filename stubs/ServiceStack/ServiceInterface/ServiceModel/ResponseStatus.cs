// Stand-in for ServiceStack v3 (assembly ServiceStack, namespace ServiceStack.ServiceInterface.ServiceModel): the
// error status of a response.
namespace ServiceStack.ServiceInterface.ServiceModel
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Error status of a response; empty when the request succeeded.
	/// </summary>
	[DataContract]
	public class ResponseStatus
	{
		[DataMember(Name = "errorCode")]
		public string ErrorCode { get; set; }

		[DataMember(Name = "message")]
		public string Message { get; set; }

		[DataMember(Name = "stackTrace")]
		public string StackTrace { get; set; }
	}
}
