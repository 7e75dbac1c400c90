namespace Norlelia.Common
{
	using System;

	#region Class: EnumUtilities

	/// <summary>
	/// Methods that work with enumeration values.
	/// </summary>
	public static class EnumUtilities
	{

		#region Methods: Public

		/// <summary>
		/// Returns the caption of <paramref name="value"/>: the resource "{EnumTypeName}.{ValueName}" of the
		/// resource manager named after the enumeration's assembly; the value's name when there is no such
		/// resource.
		/// </summary>
		public static string ToLocalizedString(this Enum value) {
			ValidateUtilities.CheckArgumentNull(value, nameof(value));
			Type enumType = value.GetType();
			string valueName = value.ToString();
			var localizableString = new LocalizableString(enumType.Assembly.GetName().Name,
				enumType.Name + "." + valueName);
			string caption = localizableString.Value;
			return string.IsNullOrEmpty(caption) ? valueName : caption;
		}

		#endregion

	}

	#endregion

}
