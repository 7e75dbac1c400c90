/*
 * Converts int arrays to and from comma-separated text, parsing and formatting with the invariant
 * culture.
 */
namespace Norlelia.UI.WebControls.Utilities
{
	#region Using Directives

	using System;
	using System.ComponentModel;
	using System.Globalization;
	using System.Linq;

	#endregion

	#region Class: IntArrayConverter

	/// <summary>
	/// Converts an array of integers to and from its text in the markup: the numbers separated by
	/// commas ("0, 6").
	/// </summary>
	public class IntArrayConverter : TypeConverter
	{
		#region Methods: Public

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
			return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
			var text = value as string;
			if (text == null) {
				return base.ConvertFrom(context, culture, value);
			}
			// For example, "0, 6" splits into "0" and " 6", which trim and parse to {0, 6}. Empty
			// entries are dropped, so "1,,2" gives {1, 2} and "" gives an empty array; a
			// non-numeric entry makes int.Parse throw.
			return text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(item => int.Parse(item.Trim(), CultureInfo.InvariantCulture))
				.ToArray();
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
				Type destinationType) {
			if (destinationType == typeof(string)) {
				var values = value as int[];
				// Writes "0,6" with no spaces; a null array becomes an empty string, which reads
				// back as an empty array.
				return values == null ? string.Empty
					: string.Join(",", values.Select(item => item.ToString(CultureInfo.InvariantCulture)));
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		#endregion
	}

	#endregion
}
