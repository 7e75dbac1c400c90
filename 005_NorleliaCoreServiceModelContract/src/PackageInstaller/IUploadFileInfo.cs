/*
 * Describes an uploaded file, which may arrive in chunks, with its name, upload percent and
 * content stream.
 */
using System.IO;

namespace Norlelia.Core.ServiceModelContract.PackageInstaller
{
	internal interface IUploadFileInfo
	{
		bool IsChunkedUpload { get; }

		bool IsFirstChunk { get; }
		
		bool IsUploadCompleted { get; }

		string FileName { get; }

		int UploadedPercent { get; }

		Stream GetContent();
	}
}
