/*
 * Converts a Size to and from its string form through ConvertUtilities.
 */
namespace Norlelia.Core.Process
{
	using System.Drawing;
	using Norlelia.Common;

	public class ProcessUISizeConverter : DataConverter
	{
		public override object ReadValue(DataReader reader) {
			return ConvertUtilities.StringToSize(reader.GetStringValue());
		}

		/// <summary>
		/// The unboxed Size is written with the string form of Size.Empty as its default.
		/// </summary>
		public override void WriteValue(DataWriter writer, string name, object value) {
			Size size = (Size)value;
			writer.WriteValue(name,
				ConvertUtilities.SizeToString(size),
				ConvertUtilities.SizeToString(Size.Empty));
		}
	}
}
