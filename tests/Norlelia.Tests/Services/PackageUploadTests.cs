/*
 * Drives UploadFileInfo through a fake request that carries a fileName query value and an optional
 * Content-Range header, and writes chunk content with StreamToFileSaver. In a chunked upload the
 * first chunk is written with Save and each later one with Append, so order matters. A request
 * without Content-Range counts as one complete upload, and a malformed header fails only when a
 * chunk property is read.
 */
namespace Norlelia.Tests.Services
{
	using System;
	using System.Collections.Specialized;
	using System.IO;
	using System.Text;
	using System.Web;
	using Norlelia.Core.ServiceModelContract.PackageInstaller;
	using Xunit;
	using HttpRequest = Norlelia.Web.Http.Abstractions.HttpRequest;

	/// <summary>
	/// Upload of a package archive to the installer (PackageInstallerServiceInternal.UploadPackage): the request
	/// is read by UploadFileInfo, the chunks are written by StreamToFileSaver.
	/// </summary>
	public class PackageUploadTests
	{
		/// <summary>
		/// The request keeps its headers and query string, returns an empty form and reports no
		/// posted files.
		/// </summary>
		private sealed class UploadRequest : HttpRequestBase
		{
			private readonly NameValueCollection _headers = new NameValueCollection();
			private readonly NameValueCollection _queryString = new NameValueCollection();

			public UploadRequest(string fileName, string contentRange) {
				_queryString["fileName"] = fileName;
				if (contentRange != null) {
					_headers["Content-Range"] = contentRange;
				}
			}

			public override NameValueCollection Headers => _headers;
			public override NameValueCollection QueryString => _queryString;
			public override NameValueCollection Form => new NameValueCollection();
			public override HttpFileCollectionBase Files => null;
		}

		private static UploadFileInfo CreateChunk(string contentRange, string content) {
			var stream = new MemoryStream(Encoding.UTF8.GetBytes(content));
			return new UploadFileInfo(stream, new HttpRequest(new UploadRequest("Package.zip", contentRange)));
		}

		[Fact]
		public void ChunkedUploadIsSavedInOrder() {
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "Package.zip");
			var saver = new StreamToFileSaver();
			UploadFileInfo first = CreateChunk("bytes 0-4/10", "hello");
			UploadFileInfo last = CreateChunk("bytes 5-9/10", "world");
			Assert.Equal("Package.zip", first.FileName);
			Assert.True(first.IsFirstChunk);
			Assert.False(first.IsUploadCompleted);
			// "bytes 0-4/10" is expected to report 40 percent and not be complete. The chunk
			// ending at byte 9, the last index of the 10-byte total, reports 100 and completes the
			// upload.
			Assert.Equal(40, first.UploadedPercent);
			saver.Save(first.GetContent(), path);
			Assert.False(last.IsFirstChunk);
			Assert.True(last.IsUploadCompleted);
			Assert.Equal(100, last.UploadedPercent);
			saver.Append(last.GetContent(), path);
			Assert.Equal("helloworld", File.ReadAllText(path));
		}

		[Fact]
		public void RequestWithoutContentRangeIsOneWholeUpload() {
			UploadFileInfo upload = CreateChunk(null, "whole");
			Assert.False(upload.IsChunkedUpload);
			Assert.False(upload.IsFirstChunk);
			Assert.True(upload.IsUploadCompleted);
			Assert.Equal(100, upload.UploadedPercent);
		}

		[Fact]
		public void MalformedContentRangeIsRefused() {
			UploadFileInfo upload = CreateChunk("first half", "x");
			Assert.True(upload.IsChunkedUpload);
			// IsChunkedUpload only looks for the header. The range is parsed when IsFirstChunk is
			// read, and there "first half" throws FormatException.
			Assert.Throws<FormatException>(() => upload.IsFirstChunk);
		}
	}
}
