/*
 * Column containers for queries, plus helpers that build byte arrays from one-character strings or
 * from a posted file's stream.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using Norlelia.Common;
	using Norlelia.Core.Entities;

	public class BaseQueryColumn : ObjectCollectionItem
	{
		public ColumnExpression Expression { get; set; }
	}

	public class ColumnValues : ObjectCollection<ColumnExpression>
	{
	}

	public static class BlobFormatter
	{
		/// <summary>
		/// Reads only the first character of each string, so each string must be non-empty; the
		/// array is returned typed as object.
		/// </summary>
		public static object ConvertQueryParameterToByteArray(string[] arrayValue) {
			var byteArray = new byte[arrayValue.Length];
			for (int i = 0; i < arrayValue.Length; i++) {
				var charCode = arrayValue[i][0];
				// GetBytes gives the char's two bytes in machine order; on little-endian machines
				// index 0 is the low byte, so "A" (65) yields 65.
				byteArray[i] = System.BitConverter.GetBytes(charCode)[0];
			}
			return byteArray;
		}

		/// <summary>
		/// Content of a posted file; null when the request has no such file.
		/// </summary>
		public static byte[] ConvertFileToByteArray(ServiceStack.ServiceHost.IFile file) {
			if (file == null) {
				return null;
			}
			// The whole stream is copied into memory before the array is returned.
			using (var memoryStream = new System.IO.MemoryStream()) {
				file.InputStream.CopyTo(memoryStream);
				return memoryStream.ToArray();
			}
		}
	}
}
