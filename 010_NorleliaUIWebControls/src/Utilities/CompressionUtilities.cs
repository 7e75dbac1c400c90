namespace Norlelia.UI.WebControls.Utilities
{
	using System.IO;
	using System.IO.Compression;
	using System.Web;

	public static class CompressionUtilities
    {
		#region Methods : Public

		/// <summary>
		/// Сжимает переданные байты в GZip формат.
		/// </summary>
		/// <param name="src">Сжимаемые данные.</param>
		/// <returns>Сжатые данные.</returns>
		public static byte[] GZip(byte[] src) {
			using (var ms = new MemoryStream()) {
				using (var zip = new GZipStream(ms, CompressionMode.Compress)) {
					zip.Write(src, 0, src.Length);
					// Closing the GZip stream writes the final block and footer. Reading the
					// MemoryStream before this would give incomplete data.
					zip.Close();
					return ms.ToArray();
				}
			}
		}

		/// <summary>
		/// Проверяет поддерживает ли клиент архивацию GZip.
		/// </summary>
		/// <returns>Результат.</returns>
		public static bool IsGZipSupported(this HttpContext source) {
			var encodings = source.Request.Headers["Accept-Encoding"];
			// This is a case-insensitive substring match. Quality values in the header are not
			// parsed.
			return ((!string.IsNullOrEmpty(encodings)) && (encodings.ToLower().Contains("gzip")));
		}

		#endregion
	}
}
