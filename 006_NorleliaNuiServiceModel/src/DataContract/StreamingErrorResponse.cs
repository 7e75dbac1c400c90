/*
 * Wraps a ResponseStatus so that it serializes under the single member name STREAM_ERROR.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Norlelia.Nui.ServiceModel.DataContract
{
	[DataContract]
	public class StreamingErrorResponse
	{
		[DataMember(Name = "STREAM_ERROR")]
		public ResponseStatus ResponseStatus { get; set; }
	}
}
