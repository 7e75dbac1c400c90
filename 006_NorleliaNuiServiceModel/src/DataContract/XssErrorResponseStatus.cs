/*
 * Error details for schema, code, message and column; plain DataMember attributes serialize them
 * under their property names.
 */
using System.Runtime.Serialization;

namespace Norlelia.Nui.ServiceModel.DataContract
{
	[DataContract]
	public class XssErrorResponseStatus
	{
		[DataMember]
		public string SchemaName { get; set; }

		[DataMember]
		public string ErrorCode { get; set; }

		[DataMember]
		public string Message { get; set; }

		[DataMember]
		public string ColumnName { get; set; }
	}
}
