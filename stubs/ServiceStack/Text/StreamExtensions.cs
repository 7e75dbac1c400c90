// Stand-in for ServiceStack v3 (namespace ServiceStack.Text, which the served ServiceStack.Text package no longer
// has): copying one stream into another.
namespace ServiceStack.Text
{
	using System.IO;

	/// <summary>
	/// Stream helpers.
	/// </summary>
	public static class StreamExtensions
	{
		/// <summary>
		/// Copies the rest of the input stream into the output stream and returns the number of bytes copied.
		/// </summary>
		public static long WriteTo(this Stream inStream, Stream outStream) {
			var buffer = new byte[81920];
			long total = 0;
			int count;
			while ((count = inStream.Read(buffer, 0, buffer.Length)) > 0) {
				outStream.Write(buffer, 0, count);
				total += count;
			}
			return total;
		}
	}
}
