/*
 * Projects composite objects onto new ones that keep only the keys listed in a key map, renamed to
 * the map's values; e.g. with map {"Name": "Title"}, {"Name": "x", "Id": 5} becomes {"Title":
 * "x"}.
 */
using System.Linq;
using System.Collections.Generic;

namespace Norlelia.Common
{
	public static class CompositeObjectListUtilities
	{
		private static CompositeObject Transform(this ICompositeObject source, IReadOnlyDictionary<string, string> keyMap) {
			var result = new CompositeObject();
			foreach (var map in keyMap) {
				object value;
				if (source.TryGetValue(map.Key, typeof(object), out value)) {
					// Keys absent from the source are skipped; stored values pass through the
					// indexer setter, so their types are checked.
					result[map.Value] = TransformedItemsQuery(value, keyMap);
				}
			}
			return result;
		}

		private static object TransformedItemsQuery(object value, IReadOnlyDictionary<string, string> keyMap) {
			var nestedCompositeItems = value as IEnumerable<IDictionary<string, object>>;
			if (nestedCompositeItems != null) {
				// Nested sequences of dictionaries are transformed recursively with the same key
				// map; other sequences become an ObjectList and single values pass through
				// unchanged.
				return Transform(nestedCompositeItems.Select(x => new CompositeObject(x)), keyMap);
			}
			var items = value as IEnumerable<object>;
			if (items == null) {
				return value;
			}
			return ObjectList.Create(items);
		}

		public static ICompositeObjectList<ICompositeObject> Transform<T>(this IEnumerable<T> source, IReadOnlyDictionary<string, string> keyMap) where T : class, ICompositeObject {
			
			if (keyMap == null) {
				throw new System.ArgumentNullException("Argument keyMap can't be null");
			}
			var result = new CompositeObjectList<CompositeObject>();
			var compositeObjects = source.Select(listItem => listItem.Transform(keyMap));
			result.AddRange(compositeObjects);
			return result;
		}
	}
}
