/*
 * Writes the inner design-item collections of a page control as a JSON object. The input is an
 * ArrayList whose first element is the design item and whose second is its PageSchemaControlType.
 * The type's descriptor lists the inner properties, and each non-empty one becomes an array named
 * in lower camel case. Nested collections are walked through the ClassDescriptor delegate, which
 * must be assigned before writing, and every element is written as uid, id and caption.
 */
using System;
using System.Collections;
using System.Linq;
using Newtonsoft.Json;
using Norlelia.Common;
using Norlelia.Common.Json;
using Norlelia.Core;
using Norlelia.UI.WebControls.Controls;

namespace Norlelia.UI.WebControls.Utilities.Json.Converters
{
	public class DesignItemJsonConverter : NorleliaJsonConverter
	{
		public delegate DesignModeClassDescriptor GetClassDescriptor(Type type, IMetaItem item);

		/// <summary>
		/// Invoked for each nested collection; if it is left null, invoking it throws
		/// NullReferenceException.
		/// </summary>
		public GetClassDescriptor ClassDescriptor
		{
			get; 
			set;
		}

		private void WriteJsonInnerProperties(JsonWriter writer, IDesignItem property)
		{
			var descriptor = ClassDescriptor(property.GetType(), property as IMetaItem);
			foreach (var item in descriptor.InnerProperties) {
				var obj = item.PropertyInfo.GetValue(property, null) as IDesignItem;
				var enumerable = obj as IEnumerable;
				// MoveNext on a fresh enumerator tests for at least one item without counting
				// them. A value that is not an enumerable design item is skipped here.
				if (enumerable == null || !enumerable.GetEnumerator().MoveNext()) {
					continue;
				}
				writer.WritePropertyName(StringUtilities.ToLowerCamelCase(item.Name));
				writer.WriteStartArray();
				WriteJsonInnerProperties(writer, obj);
				writer.WriteEndArray();
			}
			var collection = property as IEnumerable;
			if (collection == null) {
				return;
			}
			foreach (object element in collection) {
				var designItem = element as IDesignItem;
				writer.WriteStartObject();
				writer.WritePropertyName("uid");
				writer.WriteRawValue(Common.Json.Json.Serialize(designItem.UId.ToString()));
				writer.WritePropertyName("id");
				writer.WriteRawValue(Common.Json.Json.Serialize(designItem.ID));
				writer.WritePropertyName("caption");
				writer.WriteRawValue(Common.Json.Json.Serialize((string)designItem.Caption));
				writer.WriteEndObject();
			}
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value == null || writer == null) {
				return;
			}
			var array = (ArrayList)value;
			// An ArrayList with fewer than two elements writes nothing.
			if (array == null || array.Count < 2) {
				return;
			}
			var designItem = array[0];
			var controlType = (PageSchemaControlType)array[1];
			writer.WriteStartObject();
			foreach (var item in controlType.Descriptor.InnerProperties) {
				var obj = item.PropertyInfo.GetValue(designItem, null) as IDesignItem;
				// At the top level every inner property must hold an IDesignItem, unlike the
				// nested walk, which skips such values.
				if (obj == null) {
					throw new UnsupportedTypeException("IDesignItem");
				}
				var enumerable = obj as IEnumerable;
				if (enumerable == null || !enumerable.GetEnumerator().MoveNext()) {
					continue;
				}
				writer.WritePropertyName(StringUtilities.ToLowerCamelCase(item.Name));
				writer.WriteStartArray();
				WriteJsonInnerProperties(writer, obj);
				writer.WriteEndArray();
			}
			// Layout controls also carry their width.
			var layoutControl = designItem as LayoutControl;
			if (layoutControl != null) {
				writer.WritePropertyName("width");
				writer.WriteRawValue(Common.Json.Json.Serialize(layoutControl.Width));
			}
			writer.WriteEndObject();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			throw new NotImplementedException();
		}

		public override bool CanConvert(Type objectType)
		{
			return typeof(ArrayList).IsAssignableFrom(objectType);
		}
	}
}
