/*
 * Session-aware HTTP handler that routes image requests by URL path. It can upload from a posted
 * file (whole or in chunks), from a base64 data URL or from a remote HTTP URL, or it can delete an
 * image by id. Each branch gets an IImageAPI bound to the UserConnection stored in session, hands
 * it a stream, mime type, name and Guid, and answers with an empty JSON object. Remote fetches
 * resolve each host and refuse loopback, private, link-local and multicast addresses. Redirects
 * are followed by hand so that every hop is checked.
 */
namespace Norlelia.Nui.ServiceModel.WebService
{
	using System;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Text.RegularExpressions;
	using System.Web;
	using System.Web.SessionState;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Core.ImageAPI;

	/// <summary>
	/// Handler for image upload and removal requests.
	/// </summary>
	public class ImageAPIHandler : IHttpHandler, IRequiresSessionState
	{
		#region Constants: Private

		private const string ContentTypeJson = "application/json";
		private const string ContentTypeText = "text/plain";
		/// <summary>
		/// Largest number of redirects UploadImageFromUrl follows; a 51st redirect makes the
		/// request end with 400.
		/// </summary>
		private const int MaxImageRedirects = 50;

		#endregion

		#region Fields: Private

		/// <summary>
		/// Matches when the first digit in a range header is 0, which marks the first chunk: "bytes
		/// 0-1023/4096" matches, "bytes 1024-2047/4096" does not.
		/// </summary>
		private static readonly Regex _regexRangeFistChunk = new Regex(@"^\D*0");

		#endregion

		#region Constants: Public

		public const string DataFileId = "fileId";
		public const string MimeType = "mimeType";
		public const string HeaderContentRange = "Content-Range";
		public const string HeaderRange = "Range";
		public const string HeaderContentDisposition = "Content-Disposition";

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets a value indicating whether another request can use the <see cref="IHttpHandler"/> instance.
		/// </summary>
		/// <returns><c>true</c> if the <see cref="IHttpHandler"/> instance is reusable; otherwise, <c>false</c>.</returns>
		public bool IsReusable {
			// False, so ASP.NET does not reuse this handler instance for another request.
			get {
				return false;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Reads the UserConnection kept in session under the key "UserConnection"; a missing
		/// context or session raises ItemNotFoundException rather than returning null.
		/// </summary>
		private UserConnection GetUserConnection(HttpContextBase context) {
			if (context != null && context.Session != null) {
				return (UserConnection)context.Session["UserConnection"];
			}
			throw new ItemNotFoundException();
		}

		/// <summary>
		/// A request counts as chunked when either the Range or the Content-Range header is
		/// non-empty.
		/// </summary>
		private bool GetIsChunkedUpload(HttpRequestBase request) {
			string firstRange = request.Headers[HeaderRange];
			string contentRange = request.Headers[HeaderContentRange];
			return !(string.IsNullOrEmpty(firstRange) && string.IsNullOrEmpty(contentRange));
		}

		/// <summary>
		/// Range is preferred; Content-Range is read only when Range is empty.
		/// </summary>
		private bool GetIsFirstChunk(HttpRequestBase request) {
			string chunkInfo = request.Headers[HeaderRange];
			if (string.IsNullOrEmpty(chunkInfo)) {
				chunkInfo = request.Headers[HeaderContentRange];
			}
			return _regexRangeFistChunk.IsMatch(chunkInfo);
		}

		/// <summary>
		/// Returns true for addresses that GetIsAllowedImageUrl rejects. These are loopback,
		/// unspecified, and IPv6 link-local, site-local and multicast addresses. For IPv4 they also
		/// include the 0, 10, 127, 169.254, 172.16 to 172.31, 192.168 and 100.64 to 100.127 blocks,
		/// plus everything from 224 up.
		/// </summary>
		private static bool GetIsInternalAddress(IPAddress address) {
			if (address.IsIPv4MappedToIPv6) {
				address = address.MapToIPv4();
			}
			if (IPAddress.IsLoopback(address) || address.Equals(IPAddress.Any) || address.Equals(IPAddress.IPv6Any)
					|| address.IsIPv6LinkLocal || address.IsIPv6SiteLocal || address.IsIPv6Multicast) {
				return true;
			}
			byte[] bytes = address.GetAddressBytes();
			if (address.AddressFamily == AddressFamily.InterNetwork) {
				return bytes[0] == 0 || bytes[0] == 10 || bytes[0] == 127 || bytes[0] >= 224
					|| (bytes[0] == 169 && bytes[1] == 254)
					|| (bytes[0] == 172 && bytes[1] >= 16 && bytes[1] <= 31)
					|| (bytes[0] == 192 && bytes[1] == 168)
					|| (bytes[0] == 100 && bytes[1] >= 64 && bytes[1] <= 127);
			}
			// Remaining IPv6 addresses count as internal only in the fc00::/7 block: fd12:: gives
			// 0xFD & 0xFE = 0xFC, true; 2001:: gives 0x20, false.
			return (bytes[0] & 0xFE) == 0xFC;
		}

		/// <summary>
		/// Accepts only absolute http or https URLs whose host resolves to at least one address,
		/// none of them internal. A DNS failure or an empty result also rejects.
		/// </summary>
		private static bool GetIsAllowedImageUrl(string dataUrl) {
			Uri uri;
			if (!Uri.TryCreate(dataUrl, UriKind.Absolute, out uri)
					|| (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)) {
				return false;
			}
			IPAddress[] addresses;
			try {
				addresses = Dns.GetHostAddresses(uri.DnsSafeHost);
			} catch (Exception) {
				return false;
			}
			if (addresses.Length == 0) {
				return false;
			}
			foreach (IPAddress address in addresses) {
				if (GetIsInternalAddress(address)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Every successful branch finishes here with an empty JSON object; End stops any further
		/// output.
		/// </summary>
		private void WriteResponse(HttpContextBase context) {
			HttpResponseBase response = context.Response;
			response.ContentType = ContentTypeJson;
			response.Write("{}");
			response.End();
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Virtual so a subclass can supply its own image API; the default needs the UserConnection
		/// from session.
		/// </summary>
		protected virtual IImageAPI GetImageAPI(HttpContextBase context) {
			return new ImageAPI(GetUserConnection(context));
		}

		protected virtual HttpWebRequest GetImageHttpWebRequest(string dataUrl) {
			return WebRequest.Create(dataUrl) as HttpWebRequest;
		}

		/// <summary>
		/// Answers 404 in plain text naming the local path, with server caching off and max-age
		/// zero.
		/// </summary>
		protected virtual void WriteHandlerNotFoundResponse(HttpContextBase context) {
			HttpResponseBase response = context.Response;
			response.Cache.SetNoServerCaching();
			response.Cache.SetMaxAge(TimeSpan.Zero);
			response.StatusCode = 404;
			response.ContentType = ContentTypeText;
			response.Write("Handler not found for path - " + context.Request.Url.LocalPath);
			response.End();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Order matters: /uploadFromUrl and /uploadUsingDataUrl both contain /upload, so they are
		/// tested before the plain upload. Matching is by substring anywhere in the path.
		/// </summary>
		public void ProcessRequest(HttpContextBase context) {
			string requestUrl = context.Request.Url.LocalPath;
			if (requestUrl.Contains("/uploadFromUrl")) {
				UploadImageFromUrl(context);
				return;
			}
			if (requestUrl.Contains("/uploadUsingDataUrl")) {
				UploadImageUsingDataUrl(context);
				return;
			}
			if (requestUrl.Contains("/upload")) {
				UploadImage(context);
				return;
			}
			if (requestUrl.Contains("/delete")) {
				DeleteImage(context);
				return;
			}
			WriteHandlerNotFoundResponse(context);
		}

		/// <summary>
		/// Processes requests for the ImageAPIHandler.
		/// </summary>
		public void ProcessRequest(HttpContext context) {
			// Wraps the context so the HttpContextBase overload does the work.
			ProcessRequest(new HttpContextWrapper(context));
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Reads a JSON body with dataUrl and imageId, downloads the image and saves it. The
		/// original URL becomes the saved name even when redirects led elsewhere.
		/// </summary>
		private void UploadImageFromUrl(HttpContextBase context) {
			HttpRequestBase request = context.Request;
			IImageAPI imageApi = GetImageAPI(context);
			string jsonData = string.Empty;
			using (Stream inputStream = request.InputStream) {
				using (var reader = new StreamReader(inputStream)) {
					jsonData = reader.ReadToEnd();
				}
			}
			var imageInfo = Json.Deserialize<System.Collections.Generic.Dictionary<string, string>>(jsonData);
			string dataUrl = imageInfo["dataUrl"];
			var imageId = new Guid(imageInfo["imageId"]);
			string imageUrl = dataUrl;
			HttpWebResponse webresponse = null;
			// Redirects are followed here one at a time, so that every address they lead to is
			// checked before it is requested.
			for (int redirectCount = 0; webresponse == null; redirectCount++) {
				// Checked on every pass. After 50 followed redirects the counter reaches 51 and
				// the request ends with 400; so does any hop to a disallowed URL.
				if (redirectCount > MaxImageRedirects || !GetIsAllowedImageUrl(imageUrl)) {
					context.Response.StatusCode = 400;
					context.Response.End();
					return;
				}
				HttpWebRequest imageRequest = GetImageHttpWebRequest(imageUrl);
				// Automatic redirects are off so that no address is requested before the check
				// above.
				imageRequest.AllowAutoRedirect = false;
				webresponse = (HttpWebResponse)imageRequest.GetResponse();
				string location = webresponse.Headers[HttpResponseHeader.Location];
				if ((int)webresponse.StatusCode / 100 == 3 && !string.IsNullOrEmpty(location)) {
					imageUrl = new Uri(new Uri(imageUrl), location).AbsoluteUri;
					webresponse.Close();
					webresponse = null;
				}
			}
			using (webresponse) {
				using (Stream responseStream = webresponse.GetResponseStream()) {
					using (var ms = new MemoryStream()) {
						// The body is buffered fully in memory before saving.
						responseStream.CopyTo(ms);
						imageApi.Save(ms, webresponse.ContentType, dataUrl, imageId);
					}
				}
			}
			WriteResponse(context);
		}

		/// <summary>
		/// Expects JSON with imageId, fileName and dataUrl. "data:image/png;base64,AAAA" yields
		/// type image/png and data AAAA. If the pattern does not match, both groups are empty,
		/// giving an empty mime type and an empty stream.
		/// </summary>
		private void UploadImageUsingDataUrl(HttpContextBase context) {
			HttpRequestBase request = context.Request;
			IImageAPI imageApi = GetImageAPI(context);
			string jsonData;
			using (Stream inputStream = request.InputStream) {
				using (var reader = new StreamReader(inputStream)) {
					jsonData = reader.ReadToEnd();
				}
			}
			var imageInfo = Json.Deserialize<System.Collections.Generic.Dictionary<string, string>>(jsonData);
			var imageId = new Guid(imageInfo["imageId"]);
			string fileName = imageInfo["fileName"];
			Match match = Regex.Match(imageInfo["dataUrl"], @"data:(?<type>image/.+?);base64,(?<data>.+)");
			string imageBase64 = match.Groups["data"].Value;
			string mimeType = match.Groups["type"].Value;
			using (var ms = new MemoryStream(Convert.FromBase64String(imageBase64))) {
				imageApi.Save(ms, mimeType, fileName, imageId);
			}
			WriteResponse(context);
		}

		/// <summary>
		/// Chunked uploads carry the file name in Content-Disposition. Only the first chunk passes
		/// mime type and name; later chunks use the two-argument Save keyed by the same id.
		/// Non-chunked uploads take the first posted file.
		/// </summary>
		private void UploadImage(HttpContextBase context) {
			HttpRequestBase request = context.Request;
			IImageAPI imageApi = GetImageAPI(context);
			var imageId = GetFileId(request);
			if (GetIsChunkedUpload(request)) {
				string contentDisposition = request.Headers[HeaderContentDisposition];
				// Takes everything after the first '=': "attachment; filename=a.png" gives
				// "a.png". With no '=', IndexOf returns -1, so the whole header is used.
				string filename = contentDisposition.Substring(contentDisposition.IndexOf("=", StringComparison.Ordinal) + 1);
				if (GetIsFirstChunk(request)) {
					imageApi.Save(request.InputStream, GetMimeType(request), filename, imageId);
				} else {
					imageApi.Save(request.InputStream, imageId);
				}
			} else {
				HttpPostedFileBase file = request.Files[0];
				imageApi.Save(file.InputStream, GetMimeType(request), file.FileName, imageId);
			}
			WriteResponse(context);
		}

		private void DeleteImage(HttpContextBase context) {
			// The id is the last URL segment, as in /delete/{guid}; a segment that is not a Guid
			// makes the Guid constructor throw.
			string[] urlPaths = context.Request.Url.Segments;
			string imageIdString = urlPaths[urlPaths.Length - 1];
			var imageId = new Guid(imageIdString);
			GetImageAPI(context).Remove(imageId);
			WriteResponse(context);
		}

		private Guid GetFileId(HttpRequestBase request) {
			// Query string wins over form; if both are missing, the Guid constructor receives null
			// and throws.
			return new Guid(request.QueryString[DataFileId] ?? request.Form[DataFileId]);
		}

		private string GetMimeType(HttpRequestBase request) {
			return request.QueryString[MimeType] ?? request.Form[MimeType];
		}

		#endregion
	}
}
