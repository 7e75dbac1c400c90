/*
 * Describes one uploaded package file, whether it arrives whole as the form file named "files" or
 * in pieces marked by a Content-Range header. Whether that header is present decides each member:
 * chunked uploads take the file name from the query string and the content from the supplied
 * stream, whole uploads take both from the form file. The parsed range is cached on first use and
 * drives the first-chunk, completion and percentage checks.
 */
namespace Norlelia.Core.ServiceModelContract.PackageInstaller
{
	using System.Net.Http.Headers;
	using Norlelia.Common;
	using Norlelia.Web.Http.Abstractions;

	internal class UploadFileInfo : IUploadFileInfo
	{
		private const string HeaderContentRange = "Content-Range";

		private readonly System.IO.Stream _fileContent;
		private readonly HttpRequest _request;
		private ContentRangeHeaderValue _contentRangeHeaderValue;

		public UploadFileInfo(System.IO.Stream fileContent, HttpRequest request) {
			ValidateUtilities.CheckArgumentNull(fileContent, nameof(fileContent));
			ValidateUtilities.CheckArgumentNull(request, nameof(request));
			_fileContent = fileContent;
			_request = request;
		}

		private string ByteRange {
			get {
				return _request.Headers[HeaderContentRange];
			}
		}

		private RequestDataCollection QueryString {
			get {
				return IsChunkedUpload ? _request.QueryString : _request.Form;
			}
		}

		private ContentRangeHeaderValue ContentRangeHeaderValue {
			get {
				// Parsed once and cached; Parse throws on a malformed header, and every path
				// reaching here checks IsChunkedUpload first.
				return _contentRangeHeaderValue ?? (
					_contentRangeHeaderValue = ContentRangeHeaderValue.Parse(ByteRange));
			}
		}

		public bool IsChunkedUpload {
			get {
				return !string.IsNullOrEmpty(ByteRange);
			}
		}

		public bool IsFirstChunk {
			get {
				return IsChunkedUpload && GetIsFirstChunk();
			}
		}

		public bool IsUploadCompleted {
			get {
				return !IsChunkedUpload || GetIsLastChunk();
			}
		}

		public string FileName {
			get {
				return IsChunkedUpload ? QueryString["fileName"] : _request.Files["files"]?.FileName;
			}
		}

		public int UploadedPercent {
			get {
				int uploadedPercent = 100;
				if (IsChunkedUpload) {
					var to = ContentRangeHeaderValue.To;
					var length = ContentRangeHeaderValue.Length;
					if (to.HasValue && length.HasValue) {
						var toValue = to.Value;
						var lengthValue = length.Value;
						// Example: bytes 0-49 of 200 give 49*100/200 = 24; a last chunk, where To
						// equals Length - 1, keeps 100.
						if (lengthValue >= 1 && toValue < (lengthValue - 1)) {
							uploadedPercent = (int)((toValue * 100) / lengthValue);
						}
					}
				}

				return uploadedPercent;
			}
		}

		private bool GetIsFirstChunk() {
			var from = ContentRangeHeaderValue.From;
			return from.HasValue && (from.Value == 0);
		}

		private bool GetIsLastChunk() {
			var to = ContentRangeHeaderValue.To;
			var length = ContentRangeHeaderValue.Length;
			return to.HasValue && length.HasValue && (to.Value == (length.Value - 1));
		}

		public System.IO.Stream GetContent() {
			return IsChunkedUpload ? _fileContent : _request.Files["files"]?.InputStream;
		}
	}
}
