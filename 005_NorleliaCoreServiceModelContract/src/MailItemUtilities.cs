namespace Norlelia.Core.ServiceModelContract
{
	using System.Collections.Generic;

	/// <summary>
	/// Helpers for turning mail contract fields into strings.
	/// </summary>
	public static class MailItemUtilities
	{
		/// <summary>
		/// Превращает словарь почтовіх адресов в строку, состоящую из почтовых адресов разделенных точкуо с запятой.
		/// </summary>
		public static string ConvertToMailString(Dictionary<string, string> mails)
		{
			// Keys are addresses and values are display names; an empty dictionary yields an empty
			// string, and a null one throws.
			string result = string.Empty;
			foreach (KeyValuePair<string, string> mail in mails) {
				// An entry with no display name is written as the bare address followed by ";"
				// with no trailing space.
				if (string.IsNullOrEmpty(mail.Value)) {
					result += string.Format("{0};", mail.Key);
				} else {
					// Example: key "a@x", value "Ann" gives "Ann<a@x>; ", so the result always
					// ends with a separator.
					result += string.Format("{0}<{1}>; ", mail.Value, mail.Key);
				}
			}
			return result;
		}
	}
}
