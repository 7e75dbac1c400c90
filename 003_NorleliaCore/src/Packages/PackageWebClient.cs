/*
 * Wraps System.Net.WebClient behind IWebClient to download a file to a local path; disposing the
 * wrapper disposes the inner client.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Net;

	internal class PackageWebClient : IWebClient, IDisposable
	{

		private readonly WebClient _webClient;

		public PackageWebClient() {
			_webClient = new WebClient();
		}

		public void DownloadFile(Uri address, string fileName) {
			_webClient.DownloadFile(address, fileName);
		}

		public void Dispose() {
			_webClient.Dispose();
		}

	}
}
