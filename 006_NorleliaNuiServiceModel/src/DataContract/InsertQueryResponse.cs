/*
 * Insert result: base response fields, process execution data and an id serialized as a string.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;
	using Newtonsoft.Json.Linq;

	[DataContract]
	public class InsertQueryResponse : BaseResponseWithProcessExecutionData
	{
		[DataMember(Name = "id")]
		public string Id { get; set; }
	}
}
