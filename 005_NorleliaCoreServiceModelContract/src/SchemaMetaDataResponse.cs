/*
 * Wraps a single SchemaMetaDataDto under the schema key in a BaseResponse-derived reply.
 */
using System.Runtime.Serialization;
using Norlelia.Core.ServiceModelContract.Designers;

namespace Norlelia.Core.ServiceModelContract {

	[DataContract]
	public class SchemaMetaDataResponse : BaseResponse
	{
		[DataMember(Name = "schema")]
		public SchemaMetaDataDto Schema { get; set; }
	}
}
