/*
 * Creates a new UploadFileInfo on each call from the uploaded stream and its HTTP request.
 */
namespace Norlelia.Core.ServiceModelContract.PackageInstaller
{
	using Norlelia.Web.Http.Abstractions;

	internal class UploadFileInfoFactory : IUploadFileInfoFactory
	{
		public IUploadFileInfo GetUploadFileInfo(System.IO.Stream fileData, HttpRequest request) {
			return new UploadFileInfo(fileData, request);
		}
	}
}
