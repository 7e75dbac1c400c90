/*
 * Posts a JSON body of customerId, fileVersion and appVersion to the URL in the
 * LicRequestServiceUrl app setting and returns the reply copied into memory. GetLicResponse builds
 * the body, sends it through GetWebResponse, then copies the reply before disposing the response.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using Common.Logging;
using Norlelia.Common;

namespace Norlelia.Core.ServiceModelContract
{
	internal class WebLicRequest: IWebLicRequest
	{
		private string GetWebLicRequestData(string customerId, string version, string appVersion) {
			return "{\"customerId\":\"" + customerId + "\",\"fileVersion\":\"" + version + "\",\"appVersion\":\"" + appVersion + "\"}";
		}

		private WebResponse GetWebResponse(string url, string requestData) {
			byte[] data = Encoding.UTF8.GetBytes(requestData);
			WebRequest webRequest = WebRequest.Create(url);
			webRequest.Method = "POST";
			webRequest.ContentType = "application/json; charset=utf-8";
			webRequest.ContentLength = data.Length;
			// Timeout is in milliseconds, so 300000 allows five minutes for the request.
			webRequest.Timeout = 300000;
			using (Stream webStream = webRequest.GetRequestStream())
			{
				webStream.Write(data, 0, data.Length);
			}
			return webRequest.GetResponse();
		}

		public Stream GetLicResponse(string customerId, string version) {
			
			string url = ConfigurationManager.AppSettings["LicRequestServiceUrl"];
			string appVersion = AssemblyUtilities.GetExecutingAssemblyVersion().ToString();
			string requestData = GetWebLicRequestData(customerId, version, appVersion);
			using (WebResponse webResponse = GetWebResponse(url, requestData))
			{
				using (Stream webStream = webResponse.GetResponseStream())
				{
					// Copying is needed because the using blocks dispose the response and its
					// stream on return; the caller owns the returned MemoryStream.
					MemoryStream memoryStream = new MemoryStream();
					webStream.CopyTo(memoryStream);
					return memoryStream;
				}
			}
		}
	}
}
