using System;
using System.IO;
using System.Text;

namespace Norlelia.Common
{
	/// <summary>
	///	Утилиты преобразования массива <see cref="byte"/> в строку.
	/// </summary>
	public static class BytesToStringUtilities 
	{

		#region Methods: Private

		/// <summary>
		/// Returns how many leading bytes to skip: the preamble length when the data starts with
		/// it, otherwise 0. An empty preamble always gives 0.
		/// </summary>
		private static int DetectStartIndex(byte[] source, byte[] preamble) {
			if (source.Length < preamble.Length) {
				return 0;
			}
			for (int i = 0; i < preamble.Length; i++) {
				if (source[i] != preamble[i]) {
					return 0;
				}
			}
			return preamble.Length;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		///	Преобразует содержимое массива байт в строку.
		/// </summary>
		/// <param name="source">Источник данных <see cref="byte"/>.</param>
		/// <param name="encoding">Кодировка, при отсутствии монаки порядка байтов. В случае наличия -- используется кодировка, определенная по <see cref="Encoding.GetPreamble"/>.</param>
		/// <returns>Строку, содержащую данные из массива байт.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="source"/> равен <b>null</b>.</exception>
		public static string ToString(this byte[] source, Encoding encoding) {
			return source.ToString(encoding, true);
		}

		/// <summary>
		/// Преобразует содержимое массива байт в строку.
		/// </summary>
		/// <param name="source">Источник данных <see cref="byte"/>.</param>
		/// <param name="encoding">Кодировка, при отсутствии монаки порядка байтов. В случае наличия -- используется кодировка, определенная по <see cref="Encoding.GetPreamble"/>.</param>
		/// <param name="detectEncodingFromByteOrderMarks">Включает или выключает поиск метки порядка байтов в потоке и авто-определения кодировки из найденной метки.</param>
		/// <returns>Строку, содержащую данные из массива байт.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="source"/> равен <b>null</b>.</exception>
		public static string ToString(this byte[] source, Encoding encoding, bool detectEncodingFromByteOrderMarks) {
			if (source == null) {
				throw new ArgumentNullException("source");
			}
			// Only the given encoding's own preamble is stripped. A different byte order mark is
			// decoded as text instead of being used to switch encoding.
			int startIndex = (detectEncodingFromByteOrderMarks) ? DetectStartIndex(source, encoding.GetPreamble()) : 0;
			return encoding.GetString(source, startIndex, source.Length - startIndex);
		}
		/// <summary>
		///	Преобразует содержимое потока в строку.
		/// </summary>
		/// <param name="source">Источник данных <see cref="MemoryStream"/>.</param>
		/// <param name="encoding">Кодировка, при отсутствии монаки порядка байтов. В случае наличия -- используется кодировка, определенная по <see cref="Encoding.GetPreamble"/>.</param>
		/// <returns>Строку, содержащую данные потока.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="source"/> равен null.</exception>
		/// <exception cref="ArgumentException"><paramref name="source"/> не содержит ссылку на <see cref="byte"/>.</exception>
		public static string ToString(this MemoryStream source, Encoding encoding) {
			return source.ToString(encoding, true);
		}

		/// <summary>
		/// Преобразует содержимое потока в строку.
		/// </summary>
		/// <param name="source">Источник данных <see cref="MemoryStream"/>.</param>
		/// <param name="encoding">Кодировка, при отсутствии монаки порядка байтов. В случае наличия -- используется кодировка, определенная по <see cref="Encoding.GetPreamble"/>.</param>
		/// <param name="detectEncodingFromByteOrderMarks">Включает или выключает поиск метки порядка байтов в потоке и авто-определения кодировки из найденной метки.</param>
		/// <returns>Строку, содержащую данные потока.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="source"/> равен null.</exception>
		/// <exception cref="ArgumentException"><paramref name="source"/> не содержит ссылку на <see cref="byte"/>.</exception>
		public static string ToString(this MemoryStream source, Encoding encoding, bool detectEncodingFromByteOrderMarks) {
			if (source == null) {
				throw new ArgumentNullException("source");
			}
			// GetBuffer returns the whole internal buffer, which can be larger than the stream.
			// Only source.Length bytes are decoded. It throws UnauthorizedAccessException for
			// streams built over a byte array without an exposable buffer.
			byte[] buffer = source.GetBuffer();
			if (buffer == null) {
				throw new ArgumentException("source");
			}
			int startIndex = (detectEncodingFromByteOrderMarks) ? DetectStartIndex(buffer, encoding.GetPreamble()) : 0;
			// The position is ignored, so decoding always starts at offset 0 whatever has been
			// read.
			return encoding.GetString(buffer, startIndex, ((int) source.Length) - startIndex);
		}
		#endregion
	}
}
