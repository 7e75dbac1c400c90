/*
 * Disposable helper that downloads the resource at a Uri into a named file.
 */
namespace Norlelia.Core.Packages
{
	using System;

	internal interface IWebClient : IDisposable
	{
		void DownloadFile(Uri address, string fileName);
	}
}
