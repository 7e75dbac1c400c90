/*
 * Serializes a sequence of Point objects as a JSON array, writing each element through
 * PointJsonConverter. The serializer-facing WriteJson override casts the value and forwards to the
 * typed overload, which writes nothing for null.
 */
namespace Norlelia.UI.WebControls.Utilities
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Norlelia.Common.Json;
	using Norlelia.UI.WebControls.Controls;

	#endregion

	#region Class: PointCollectionJsonConverter

	internal class PointCollectionJsonConverter: NorleliaJsonConverter
	{
		#region Methods: Public

		public virtual void WriteJson(JsonWriter writer, IEnumerable<Point> points) {
			if (points == null) return;
			writer.WriteStartArray();
			foreach (var point in points) {
				// A new PointJsonConverter is made for each point; it holds no fields, so each
				// call writes one object with x and y.
				var pointWriter = new PointJsonConverter();
				pointWriter.WriteJson(writer, point);
			}
			writer.WriteEndArray();
		}

		#endregion

		#region Methods: Public

		public override bool CanConvert(Type objectType) {
			return typeof(IEnumerable<Point>).IsAssignableFrom(objectType);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			// The as-cast yields null for any value that is not an IEnumerable<Point>, so such
			// input writes nothing.
			WriteJson(writer, value as IEnumerable<Point>);
		}

		#endregion
	}

	#endregion
}
