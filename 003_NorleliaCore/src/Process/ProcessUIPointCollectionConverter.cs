/*
 * Stores a point list as a run of separately named string values, one per point.
 */
namespace Norlelia.Core.Process
{
	using System.Collections.ObjectModel;
	using System.Drawing;
	using Norlelia.Common;

	public class ProcessUIPointCollectionConverter : DataConverter
	{
		private readonly ProcessUIPointConverter _converter = new ProcessUIPointConverter();

		/// <summary>
		/// Keeps reading points, advancing the reader after each one, until the current name is
		/// null or empty.
		/// </summary>
		public override object ReadValue(DataReader reader) {
			var points = new Collection<Point>();
			while (!string.IsNullOrEmpty(reader.CurrentName)) {
				var point = _converter.ReadPoint(reader);
				points.Add(point);
				reader.Read();
			}
			return points;
		}

		/// <summary>
		/// Each point is named with the base name plus its index, so the name "path" gives path0,
		/// path1, path2.
		/// </summary>
		public override void WriteValue(DataWriter writer, string name, object value) {
			var collection = value as Collection<Point>;
			int i = 0;
			foreach (var point in collection) {
				_converter.WritePoint(writer, name + i, point);
				i++;
			}
		}
	}
}
