/*
 * Builds an IUploadFileInfo from the raw file stream and the HTTP request that carried it.
 */
namespace Norlelia.Core.ServiceModelContract.PackageInstaller
{
	using System.IO;
	using Norlelia.Web.Http.Abstractions;

	internal interface IUploadFileInfoFactory
	{
		IUploadFileInfo GetUploadFileInfo(Stream fileData, HttpRequest request);
	}
}
