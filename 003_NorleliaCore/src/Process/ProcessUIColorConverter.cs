/*
 * Converts colors between the reader's string value and an upper-cased, zero-padded color name.
 */
namespace Norlelia.Core.Process
{
	using System.Drawing;
	using Norlelia.Common;

	public class ProcessUIColorConverter : DataConverter
	{
		public override object ReadValue(DataReader reader) {
			return ConvertUtilities.StringToColor(reader.GetStringValue());
		}

		public override void WriteValue(DataWriter writer, string name, object value) {
			Color color = (Color) value;
			// Names shorter than six characters are left-padded with zeros, and Color.Empty
			// formatted the same way is passed as the default.
			writer.WriteValue(
				name,
				color.Name.PadLeft(6, '0').ToUpper(),
				Color.Empty.Name.PadLeft(6, '0').ToUpper());
		}
	}
}
