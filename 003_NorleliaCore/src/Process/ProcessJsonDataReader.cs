/*
 * Reads process JSON data, sending Color, Point, Size and Collection<Point> values to dedicated
 * converters that parse their string form and every other type to the base JsonDataReader.
 * Property names come back camel-cased.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.ObjectModel;
	using System.Drawing;
	using System.IO;
	using Norlelia.Common;

	public class ProcessJsonDataReader : JsonDataReader
	{
		/// <summary>
		/// Each converter is created once per reader and is handed this reader, so it reads the
		/// reader's current value.
		/// </summary>
		private readonly ProcessUIColorConverter _colorConverter = new ProcessUIColorConverter();
		private readonly ProcessUIPointConverter _pointConverter = new ProcessUIPointConverter();
		private readonly ProcessUISizeConverter _sizeConverter = new ProcessUISizeConverter();
		private readonly ProcessUIPointCollectionConverter _pointCollectionConverter =
			new ProcessUIPointCollectionConverter();

		protected ProcessJsonDataReader() {
		}

		public ProcessJsonDataReader(string input) : base(new StringReader(input)) {
		}

		/// <summary>
		/// The base name goes through ToCamelCase, and a null name stays null without being
		/// converted.
		/// </summary>
		public override string CurrentName {
			get {
				string name = base.CurrentName;
				if (name != null) {
					name = StringUtilities.ToCamelCase(name, null);
				}
				return name;
			}
		}

		public override object GetValue(Type valueType) {
			if (typeof(Color) == valueType) return _colorConverter.ReadValue(this);
			if (typeof(Point) == valueType) return _pointConverter.ReadValue(this);
			if (typeof(Size) == valueType) return _sizeConverter.ReadValue(this);
			if (typeof(Collection<Point>) == valueType) return _pointCollectionConverter.ReadValue(this);
			return base.GetValue(valueType);
		}

		/// <summary>
		/// Types must match exactly, so only these four are redirected, and the cast can unbox the
		/// converter's object result because TValue is that exact type.
		/// </summary>
		public override TValue GetValue<TValue>() {
			var valueType = typeof(TValue);
			if (typeof(Color) == valueType) return (TValue)_colorConverter.ReadValue(this);
			if (typeof(Point) == valueType) return (TValue)_pointConverter.ReadValue(this);
			if (typeof(Size) == valueType) return (TValue)_sizeConverter.ReadValue(this);
			if (typeof(Collection<Point>) == valueType) return (TValue)_pointCollectionConverter.ReadValue(this);
			return base.GetValue<TValue>();
		}

		/// <summary>
		/// A missing value, or the literal text null, gives default(DateTime) and is not passed to
		/// the base parser.
		/// </summary>
		public override DateTime GetDateTimeValue() {
			if (CurrentValue == null || string.Equals(CurrentValue as string, "null")) {
				return default(DateTime);
			}
			return base.GetDateTimeValue();
		}
	}
}
