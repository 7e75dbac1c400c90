using System;
using System.Collections.Generic;
using System.Linq;

namespace Norlelia.Common {

	/// <summary>
	/// Методы-расширения для работы со значениями, допустимыми только в двух вариантах.
	/// </summary>
	public static class BooleanUtilities
	{

		#region Fields: Private

		/// <summary>
		/// Keys are compared case-insensitively in ConvertToBoolean. Only exact words count, so
		/// surrounding spaces do not match.
		/// </summary>
		private static readonly Dictionary<string, bool> _allowedValues = new Dictionary<string, bool>() {
			{"да", true},
			{"1", true},
			{"+", true},
			{"yes", true},
			{"истина", true},
			{"y", true},
			{"нет", false},
			{"0", false},
			{"-", false},
			{"no", false},
			{"ложь", false},
			{"n", false}
		};

		#endregion

		#region Methods: Public

		///<summary>
		///Конвертирует значение bool к true или false.
		///</summary>
		/// <param name="source">Значение bool.</param>
		public static string ToJavaScriptBoolean(this bool source) {
			// Gives "true" or "false", the lowercase form JavaScript expects.
			return source.ToString().ToLower();
		}

		/// <summary>
		/// Конвертирует значение из строки в логическое, беспрерывное к регистру символов, например "Истина" == "ИСТИНА" == "истина".
		/// </summary>
		/// <param name="source">Строка, содержащая в себе одно из допустимых значений ("да", "1", "+", "yes", "истина", "y", "нет", "0", "-", "no", "ложь", "n").</param>
		/// <exception cref="ArgumentNullOrEmptyException">Вызывается, если переданная строка не содержит данных.</exception> 
		public static bool ConvertToBoolean(string source) {
			ValidateUtilities.CheckArgumentNullOrEmpty(source, "source");
			// Words from the table are checked first. Any other text falls to Boolean.Parse, which
			// accepts "True"/"False" in any case and throws FormatException for anything else.
			if (_allowedValues.Any(pair => string.Equals(source, pair.Key, StringComparison.OrdinalIgnoreCase))) {
				return _allowedValues.FirstOrDefault(pair => string.Equals(source, pair.Key, StringComparison.OrdinalIgnoreCase)).Value;

			}
			return Boolean.Parse(source);
		}
		#endregion
	}
}
