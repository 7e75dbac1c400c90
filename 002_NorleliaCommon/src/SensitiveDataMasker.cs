/*
 * Masks e-mail addresses and other strings by keeping at most two leading characters and padding
 * with asterisks. Each masked part is capped at five characters, so the original length is hidden.
 */
using System;
using System.Linq;

namespace Norlelia.Common
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class SensitiveDataMasker
	{
		private const int MaxNameVisibleChars = 2;
		private const int MinMaskLength = 3;
		private const int MaxMaskedNameLength = 5;

		public static string MaskEmail(string email)
		{
			if (string.IsNullOrWhiteSpace(email) || !email.Contains("@"))
			{
				return MaskString(email);
			}

			var parts = email.Split(new char[] { '@' });
			if (parts.Length != 2 ||
				string.IsNullOrEmpty(parts[0]) ||
				string.IsNullOrEmpty(parts[1]))
			{
				return MaskString(email);
			}

			var name = parts[0];
			var domain = parts[1];

			var visibleChars = Math.Min(MaxNameVisibleChars, name.Length);
			var maskLength = Math.Max(MinMaskLength, name.Length - visibleChars);

			// For abcdef@d: two visible characters plus max(3, 4) = 4 stars gives ab****, which is
			// cut to ab***, so the method returns ab***@d.
			var maskedName = name.Substring(0, visibleChars) + new string('*', maskLength);

			if (maskedName.Length > MaxMaskedNameLength)
			{
				maskedName = maskedName.Substring(0, MaxMaskedNameLength);
			}

			return maskedName + "@" + domain;
		}

		public static string MaskString(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				return string.Empty;
			}

			string visiblePart = value.Length >= MaxNameVisibleChars
				? value.Substring(0, MaxNameVisibleChars)
				: value.Substring(0, 1);

			// A one-character value gives x*** (4 characters). Anything longer reaches at least 5
			// characters and is cut to exactly 5; for example, secret becomes se***.
			var maskedString = visiblePart + new string('*', Math.Max(MinMaskLength, value.Length - visiblePart.Length));

			if (maskedString.Length <= MaxMaskedNameLength)
			{
				return maskedString;
			}
			return maskedString.Substring(0, MaxMaskedNameLength);
		}
	}
}
