/*
 * Tests the image HTTP handler through fake contexts from NuiApp and checks the SysImage row
 * directly. Chunk builds one upload request carrying a Content-Range, a file name, a file id and a
 * MIME type. ReadData selects the stored bytes, type and name by id. The tests cover a two-chunk
 * upload followed by delete, a data URL upload, a continuation chunk for an unknown id, a request
 * without a session user and an unknown path.
 */
namespace Norlelia.Tests.Nui
{
	using System;
	using System.Text;
	using Norlelia.Common;
	using Norlelia.Core.DB;
	using Norlelia.Nui.ServiceModel.WebService;
	using Xunit;

	/// <summary>
	/// ImageAPIHandler with the system user connection in the session, saving into "SysImage" (WebApp/db/60-nui.sql).
	/// </summary>
	public class ImageAPIHandlerTests
	{
		private static byte[] ReadData(Guid id, out string mimeType, out string name) {
			var select = (Select)new Select(NuiApp.UserConnection)
				.Column("Data").Column("MimeType").Column("Name")
				.From("SysImage")
				.Where("Id").IsEqual(Column.Parameter(id));
			// These values start as null and are set only inside the reader callback, so an id
			// with no row leaves all three null.
			byte[] data = null;
			string type = null, fileName = null;
			select.ExecuteReader(reader => {
				data = reader.GetColumnValue<byte[]>("Data");
				type = reader.GetColumnValue<string>("MimeType");
				fileName = reader.GetColumnValue<string>("Name");
			});
			mimeType = type;
			name = fileName;
			return data;
		}

		/// <summary>
		/// The body is sent as ASCII bytes. The range uses the form "bytes first-last/total", e.g.
		/// "bytes 0-2/6" for the first three of six bytes.
		/// </summary>
		private static TestHttpContext Chunk(Guid id, string range, string bytes) {
			TestHttpContext context = NuiApp.CreateContext("/0/rest/ImageAPIHandler/upload", Encoding.ASCII.GetBytes(bytes));
			context.RequestHeaders["Content-Range"] = range;
			context.RequestHeaders["Content-Disposition"] = "attachment; filename=logo.png";
			context.RequestQuery["fileId"] = id.ToString();
			context.RequestQuery["mimeType"] = "image/png";
			return context;
		}

		[Fact]
		public void ChunkedUploadJoinsChunksAndDeleteRemovesImage() {
			var id = Guid.NewGuid();
			var handler = new ImageAPIHandler();
			// The first chunk covers bytes 0 to 2 ("abc") and the second bytes 3 to 5 ("def"), so
			// the stored data must be their join, "abcdef".
			TestHttpContext first = Chunk(id, "bytes 0-2/6", "abc");
			handler.ProcessRequest(first);
			handler.ProcessRequest(Chunk(id, "bytes 3-5/6", "def"));

			Assert.Equal("{}", first.ResponseText);
			Assert.Equal("abcdef", Encoding.ASCII.GetString(ReadData(id, out string mimeType, out string name)));
			Assert.Equal("image/png", mimeType);
			Assert.Equal("logo.png", name);

			// Delete takes the image id as the last path segment.
			handler.ProcessRequest(NuiApp.CreateContext("/0/rest/ImageAPIHandler/delete/" + id, null));
			Assert.Null(ReadData(id, out mimeType, out name));
		}

		[Fact]
		public void DataUrlUploadStoresDecodedImageWithItsType() {
			var id = Guid.NewGuid();
			// The JSON body carries the image id, the file name and a base64 data URL whose
			// declared type is expected back as the MIME type.
			string body = "{\"imageId\":\"" + id + "\",\"fileName\":\"dot.gif\",\"dataUrl\":\"data:image/gif;base64," +
				Convert.ToBase64String(new byte[] { 71, 73, 70, 56 }) + "\"}";
			new ImageAPIHandler().ProcessRequest(
				NuiApp.CreateContext("/0/rest/ImageAPIHandler/uploadUsingDataUrl", Encoding.UTF8.GetBytes(body)));

			Assert.Equal(new byte[] { 71, 73, 70, 56 }, ReadData(id, out string mimeType, out string name));
			Assert.Equal("image/gif", mimeType);
			Assert.Equal("dot.gif", name);
			// Cleanup goes through ImageAPI directly, and the removal must report success.
			Assert.True(new Norlelia.Core.ImageAPI.ImageAPI(NuiApp.UserConnection).Remove(id));
		}

		[Fact]
		public void NextChunkOfUnknownImageFailsAndNothingIsStored() {
			var id = Guid.NewGuid();
			// A chunk starting at byte 3 with no earlier chunk for this id throws
			// ItemNotFoundException, and no partial row is left behind.
			Assert.Throws<ItemNotFoundException>(() => new ImageAPIHandler().ProcessRequest(Chunk(id, "bytes 3-5/6", "def")));
			Assert.Null(ReadData(id, out string mimeType, out string name));
		}

		[Fact]
		public void RequestWithoutSessionUserIsRefused() {
			TestHttpContext context = Chunk(Guid.NewGuid(), "bytes 0-2/6", "abc");
			// Setting the entry to null leaves the session with no user connection.
			context.Session["UserConnection"] = null;
			Assert.ThrowsAny<Exception>(() => new ImageAPIHandler().ProcessRequest(context));
		}

		[Fact]
		public void UnknownPathAnswersNotFound() {
			TestHttpContext context = NuiApp.CreateContext("/0/rest/ImageAPIHandler/rotate", null);
			new ImageAPIHandler().ProcessRequest(context);
			// An unknown action segment gets a 404 and a "Handler not found" text rather than an
			// exception.
			Assert.Equal(404, context.ResponseStatus);
			Assert.Contains("Handler not found", context.ResponseText);
		}
	}
}
