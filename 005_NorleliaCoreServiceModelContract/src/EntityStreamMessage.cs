/*
 * Streamed message for one entity column. The schema name, record id and column go in headers
 * because the body carries only the stream.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.IO;
	using System.ServiceModel;

	[MessageContract]
	public class EntityStreamMessage
	{
		#region Properties: Public

		[MessageHeader]
		public string EntitySchemaName { get; set; }

		[MessageHeader]
		public Guid EntityId { get; set; }

		[MessageHeader]
		public string ColumnName { get; set; }

		[MessageBodyMember]
		public Stream Stream { get; set; }

		#endregion
	}
}
