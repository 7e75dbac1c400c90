/*
 * Writes process JSON data, sending Color, Point, Size and Collection<Point> values to converters
 * that write them as strings and every other type to the base JsonDataWriter.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.ObjectModel;
	using System.Drawing;
	using System.IO;
	using Norlelia.Common;

	public class ProcessJsonDataWriter : JsonDataWriter
	{
		private readonly ProcessUIColorConverter _colorConverter = new ProcessUIColorConverter();
		private readonly ProcessUIPointConverter _pointConverter = new ProcessUIPointConverter();
		private readonly ProcessUISizeConverter _sizeConverter = new ProcessUISizeConverter();
		private readonly ProcessUIPointCollectionConverter _pointCollectionConverter =
			new ProcessUIPointCollectionConverter();

		public ProcessJsonDataWriter(JsonDataWriterSettings settings, TextWriter output)
			: base(settings, output) {
		}

		/// <summary>
		/// Only an exact type match reaches a converter. The converters build their own default
		/// from the empty value of the type, so defValue is used only by the base writer.
		/// </summary>
		public override void WriteValue(string name, Type valueType, object value, object defValue) {
			if (typeof(Color) == valueType) _colorConverter.WriteValue(this, name, value);
			else if (typeof(Point) == valueType) _pointConverter.WriteValue(this, name, value);
			else if (typeof(Size) == valueType) _sizeConverter.WriteValue(this, name, value);
			else if (typeof(Collection<Point>) == valueType) _pointCollectionConverter.WriteValue(this, name, value);
			else base.WriteValue(name, valueType, value, defValue);
		}
	}
}
