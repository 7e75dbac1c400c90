namespace Norlelia.Common
{
	using System;
	using System.IO;
	using System.Text;

	#region Class: StreamUtilities

	/// <summary>
	/// Methods that work with streams.
	/// </summary>
	public static class StreamUtilities
	{

		#region Methods: Public

		/// <summary>
		/// Reads <paramref name="stream"/> from its current position to the end.
		/// </summary>
		public static byte[] ReadAllBytes(this Stream stream) {
			ValidateUtilities.CheckArgumentNull(stream, nameof(stream));
			if (stream is MemoryStream memoryStream && memoryStream.Position == 0) {
				return memoryStream.ToArray();
			}
			using (var result = new MemoryStream()) {
				stream.CopyTo(result);
				return result.ToArray();
			}
		}

		/// <summary>
		/// Reads <paramref name="stream"/> from its current position to the end as UTF-8 text.
		/// </summary>
		public static string GetContent(this Stream stream) {
			ValidateUtilities.CheckArgumentNull(stream, nameof(stream));
			var reader = new StreamReader(stream, Encoding.UTF8, true);
			return reader.ReadToEnd();
		}

		/// <summary>
		/// Same as <see cref="GetContent"/>.
		/// </summary>
		public static string GetStreamContent(Stream stream) {
			return GetContent(stream);
		}

		/// <summary>
		/// Returns true when <paramref name="stream"/> is null or has no data.
		/// </summary>
		public static bool IsNullOrEmpty(this Stream stream) {
			return stream == null || stream == Stream.Null || (stream.CanSeek && stream.Length == 0);
		}

		/// <summary>
		/// Copies the whole of <paramref name="source"/> into <paramref name="target"/> and leaves the
		/// position of <paramref name="source"/> where it was; <paramref name="target"/> is rewound.
		/// </summary>
		public static void Write(this Stream source, Stream target) {
			ValidateUtilities.CheckArgumentNull(source, nameof(source));
			ValidateUtilities.CheckArgumentNull(target, nameof(target));
			long position = source.CanSeek ? source.Position : 0;
			if (source.CanSeek) {
				source.Position = 0;
			}
			source.CopyTo(target);
			if (source.CanSeek) {
				source.Position = position;
			}
			if (target.CanSeek) {
				target.Position = 0;
			}
		}

		/// <summary>
		/// Writes the bytes that <paramref name="getBytes"/> gives for <paramref name="value"/> to
		/// <paramref name="stream"/> at its current position.
		/// </summary>
		public static void Write(this Stream stream, string value, Func<string, byte[]> getBytes) {
			ValidateUtilities.CheckArgumentNull(stream, nameof(stream));
			ValidateUtilities.CheckArgumentNull(getBytes, nameof(getBytes));
			byte[] bytes = getBytes(value ?? string.Empty);
			stream.Write(bytes, 0, bytes.Length);
		}

		#endregion

	}

	#endregion

}
