/*
 * Stores, replaces, appends to, removes and scales images kept as rows of the SysImage table, each
 * query running through the UserConnection given at construction. Reads go through GetData, which
 * throws ItemNotFoundException for an unknown id. Existing rows are rewritten through SetData or
 * an Update built in place, and the Save that takes an id inserts a row only when GetExists finds
 * none. Appending with the two-argument Save needs the row to exist already, so the first part of
 * an upload has to go through one of the other Save overloads.
 */
namespace Norlelia.Core.ImageAPI
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.DB;

	#region Class: ImageAPI

	/// <summary>
	/// Keeps images in the "SysImage" table (Name, MimeType, Data) on behalf of a user connection.
	/// </summary>
	public class ImageAPI : IImageAPI
	{

		#region Constants: Private

		private const string SchemaName = "SysImage";

		#endregion

		#region Constructors: Public

		public ImageAPI(UserConnection userConnection) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			UserConnection = userConnection;
		}

		#endregion

		#region Properties: Public

		public UserConnection UserConnection { get; }

		#endregion

		#region Methods: Private

		/// <summary>
		/// Copies the stream from its current position to the end into a byte array; the source is
		/// not disposed here and stays with the caller.
		/// </summary>
		private static byte[] ReadAll(Stream source) {
			using (var memoryStream = new MemoryStream()) {
				source.CopyTo(memoryStream);
				return memoryStream.ToArray();
			}
		}

		private bool GetExists(Guid id) {
			var select = (Select)new Select(UserConnection)
				.Column("Id")
				.From(SchemaName)
				.Where("Id").IsEqual(Column.Parameter(id));
			bool exists = false;
			// The callback runs once per row read, so exists turns true only when a row with the
			// id is returned.
			select.ExecuteReader(dataReader => exists = true);
			return exists;
		}

		private byte[] GetData(Guid id, out string mimeType) {
			var select = (Select)new Select(UserConnection)
				.Column("Data")
				.Column("MimeType")
				.From(SchemaName)
				.Where("Id").IsEqual(Column.Parameter(id));
			byte[] data = null;
			string type = null;
			// found is tracked apart from data because a row may exist with a null Data value;
			// only a missing row throws.
			bool found = false;
			select.ExecuteReader(dataReader => {
				found = true;
				data = dataReader.GetColumnValue<byte[]>("Data");
				type = dataReader.GetColumnValue<string>("MimeType");
			});
			if (!found) {
				throw new ItemNotFoundException("{0} \"{1}\" not found", SchemaName, id);
			}
			mimeType = type;
			return data;
		}

		/// <summary>
		/// Rewrites only Data, MimeType and ModifiedOn of an existing row, leaving Name and
		/// CreatedOn untouched; a null mime type is stored as an empty string.
		/// </summary>
		private void SetData(Guid id, byte[] data, string mimeType) {
			new Update(UserConnection, SchemaName)
				.Set("Data", Column.Parameter(data, "Binary"))
				.Set("MimeType", Column.Parameter(mimeType ?? string.Empty))
				.Set("ModifiedOn", Column.Parameter(DateTime.UtcNow))
				.Where("Id").IsEqual(Column.Parameter(id))
				.Execute();
		}

		private static ImageCodecInfo FindEncoder(ImageFormat imageFormat) {
			return ImageCodecInfo.GetImageEncoders().FirstOrDefault(codec => codec.FormatID == imageFormat.Guid);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Appends the stream to the data of an image already saved (the next chunk of a chunked upload).
		/// </summary>
		public Guid Save(Stream source, Guid id) {
			ValidateUtilities.CheckArgumentNull(source, "source");
			// GetData throws for an unknown id, so appending never creates a row; a row with no
			// data counts as empty, and its mime type is kept.
			byte[] data = GetData(id, out string mimeType) ?? new byte[0];
			byte[] chunk = ReadAll(source);
			// The old bytes go first and the new chunk after them: 3 stored bytes plus a 2-byte
			// chunk give a 5-byte result with the chunk at offsets 3 and 4.
			var result = new byte[data.Length + chunk.Length];
			Buffer.BlockCopy(data, 0, result, 0, data.Length);
			Buffer.BlockCopy(chunk, 0, result, data.Length, chunk.Length);
			SetData(id, result, mimeType);
			return id;
		}

		/// <summary>
		/// Saves the stream as a new image with a new id.
		/// </summary>
		public Guid Save(Stream source, string mimeType, string name) {
			return Save(source, mimeType, name, Guid.NewGuid());
		}

		/// <summary>
		/// Saves the stream as the image with the given id; an image that exists already is replaced.
		/// </summary>
		public Guid Save(Stream source, string mimeType, string name, Guid id) {
			ValidateUtilities.CheckArgumentNull(source, "source");
			byte[] data = ReadAll(source);
			// An existing row keeps its CreatedOn and only gets a fresh ModifiedOn; otherwise a
			// row is inserted with both timestamps taken from one clock reading.
			if (GetExists(id)) {
				new Update(UserConnection, SchemaName)
					.Set("Name", Column.Parameter(name ?? string.Empty))
					.Set("MimeType", Column.Parameter(mimeType ?? string.Empty))
					.Set("Data", Column.Parameter(data, "Binary"))
					.Set("ModifiedOn", Column.Parameter(DateTime.UtcNow))
					.Where("Id").IsEqual(Column.Parameter(id))
					.Execute();
				return id;
			}
			DateTime now = DateTime.UtcNow;
			new Insert(UserConnection).Into(SchemaName)
				.Set("Id", Column.Parameter(id))
				.Set("Name", Column.Parameter(name ?? string.Empty))
				.Set("MimeType", Column.Parameter(mimeType ?? string.Empty))
				.Set("Data", Column.Parameter(data, "Binary"))
				.Set("CreatedOn", Column.Parameter(now))
				.Set("ModifiedOn", Column.Parameter(now))
				.Execute();
			return id;
		}

		/// <summary>
		/// Removes the image; false when no image has that id.
		/// </summary>
		public bool Remove(Guid id) {
			int count = new Delete(UserConnection)
				.From(SchemaName)
				.Where("Id").IsEqual(Column.Parameter(id))
				.Execute();
			return count > 0;
		}

		/// <summary>
		/// Replaces the image by a copy scaled to fit into width x height, written in the given format and quality.
		/// </summary>
		public void SaveThumbnail(Guid id, int width, int height, ImageFormat imageFormat, long quality) {
			ValidateUtilities.CheckArgumentNull(imageFormat, "imageFormat");
			byte[] data = GetData(id, out string mimeType);
			// An image with no data is left as it is, without error.
			if (data == null || data.Length == 0) {
				return;
			}
			using (var sourceStream = new MemoryStream(data))
			using (Image image = Image.FromStream(sourceStream)) {
				// The scale fits both sides into the box and is capped at 1, so images are only
				// shrunk: 800x600 into 200x200 gives min(0.25, 0.333) = 0.25 and a 200x150
				// thumbnail, while 100x50 stays 100x50.
				double scale = Math.Min(1d, Math.Min((double)width / image.Width, (double)height / image.Height));
				// Truncation can reach 0 for a very thin image or a zero box, so each side is kept
				// at least 1 pixel.
				int thumbnailWidth = Math.Max(1, (int)(image.Width * scale));
				int thumbnailHeight = Math.Max(1, (int)(image.Height * scale));
				using (var thumbnail = new Bitmap(image, thumbnailWidth, thumbnailHeight))
				using (var targetStream = new MemoryStream()) {
					ImageCodecInfo encoder = FindEncoder(imageFormat);
					// With no installed encoder for the format, the bitmap is saved without the
					// quality setting and the old mime type is kept; otherwise the encoder's own
					// mime type is stored.
					if (encoder == null) {
						thumbnail.Save(targetStream, imageFormat);
					} else {
						using (var parameters = new EncoderParameters(1)) {
							parameters.Param[0] = new EncoderParameter(Encoder.Quality, quality);
							thumbnail.Save(targetStream, encoder, parameters);
						}
					}
					SetData(id, targetStream.ToArray(), encoder != null ? encoder.MimeType : mimeType);
				}
			}
		}

		#endregion

	}

	#endregion

}
