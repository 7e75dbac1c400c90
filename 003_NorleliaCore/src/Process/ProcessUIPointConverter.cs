/*
 * Converts a single Point to and from its string form through ConvertUtilities. ReadPoint and
 * WritePoint are also used by the collection converter.
 */
namespace Norlelia.Core.Process
{
	using System.Drawing;
	using Norlelia.Common;

	public class ProcessUIPointConverter : DataConverter
	{
		public override object ReadValue(DataReader reader) {
			return ReadPoint(reader);
		}

		public override void WriteValue(DataWriter writer, string name, object value) {
			WritePoint(writer, name, (Point)value);
		}

		public Point ReadPoint(DataReader reader) {
			return ConvertUtilities.StringToPoint(reader.GetStringValue());
		}

		/// <summary>
		/// The string form of Point.Empty is passed as the default value.
		/// </summary>
		public void WritePoint(DataWriter writer, string name, Point point) {
			writer.WriteValue(name,
				ConvertUtilities.PointToString(point),
				ConvertUtilities.PointToString(Point.Empty));
		}
	}
}
