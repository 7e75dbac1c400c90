namespace Norlelia.Common
{
	using System;
	using System.IO;
	using System.Text;

	#region Class: ImageResourceData

	/// <summary>
	/// The bytes of an image resource with its MIME type and file extension, kept as one byte array.
	/// </summary>
	internal class ImageResourceData
	{

		#region Constants: Private

		/// <summary>
		/// Marks the start of the byte array form.
		/// </summary>
		private const string Signature = "NorleliaImageResource";

		#endregion

		#region Properties: Public

		public string MimeType { get; set; }

		public byte[] Bytes { get; set; }

		public string FileExtension { get; set; }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Reads the byte array form written by <see cref="ToByteArray"/>; false when
		/// <paramref name="data"/> is not in that form.
		/// </summary>
		public static bool TryRead(byte[] data, out ImageResourceData result) {
			result = null;
			if (data == null || data.Length < Signature.Length) {
				return false;
			}
			try {
				using (var reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8)) {
					if (reader.ReadString() != Signature) {
						return false;
					}
					var imageData = new ImageResourceData {
						MimeType = reader.ReadString(),
						FileExtension = reader.ReadString()
					};
					int length = reader.ReadInt32();
					imageData.Bytes = reader.ReadBytes(length);
					if (imageData.Bytes.Length != length) {
						return false;
					}
					result = imageData;
					return true;
				}
			} catch (EndOfStreamException) {
				return false;
			} catch (IOException) {
				return false;
			}
		}

		/// <summary>
		/// Returns the byte array form that <see cref="TryRead"/> reads.
		/// </summary>
		public byte[] ToByteArray() {
			using (var stream = new MemoryStream()) {
				using (var writer = new BinaryWriter(stream, Encoding.UTF8)) {
					writer.Write(Signature);
					writer.Write(MimeType ?? string.Empty);
					writer.Write(FileExtension ?? string.Empty);
					byte[] bytes = Bytes ?? new byte[0];
					writer.Write(bytes.Length);
					writer.Write(bytes);
				}
				return stream.ToArray();
			}
		}

		#endregion

	}

	#endregion

}
