namespace Norlelia.Common
{
	using System.IO;
	using System.IO.Compression;

	#region Class: CompressionUtilities

	/// <summary>
	/// Packs and unpacks the bodies that schemas keep in the database (GZip).
	/// </summary>
	public class CompressionUtilities
	{

		#region Methods: Public

		/// <summary>
		/// Compresses <paramref name="data"/>.
		/// </summary>
		public static byte[] Zip(byte[] data) {
			using (var stream = new MemoryStream()) {
				using (var zip = new GZipStream(stream, CompressionMode.Compress)) {
					zip.Write(data, 0, data.Length);
				}
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Decompresses what <see cref="Zip"/> made; null or empty data is returned as it is.
		/// </summary>
		public byte[] UnZip(byte[] data) {
			if (data == null || data.Length == 0) {
				return data;
			}
			using (var zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
			using (var result = new MemoryStream()) {
				zip.CopyTo(result);
				return result.ToArray();
			}
		}

		#endregion

	}

	#endregion

}
