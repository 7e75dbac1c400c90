/*
 * Streamed upload message with the file name and activity id in headers and the file content as
 * the body. ReportFileUpload adds a report caption header.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.IO;
	using System.ServiceModel;


	[MessageContract]
	public class FileUpload
	{
		[MessageHeader]
		public string FileName { get; set; }

		[MessageHeader]
		public Guid ActivityId { get; set; }

		[MessageBodyMember]
		public Stream Data { get; set; }
	}

	[MessageContract]
	public class ReportFileUpload : FileUpload
	{
		[MessageHeader]
		public string ReportCaption { get; set; }
	}
}
