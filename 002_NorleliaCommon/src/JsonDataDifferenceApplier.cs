/*
 * Applies one difference item at a time to a JSON metadata tree, changing the tree in place.
 * DifferenceItem.Path is a dot-separated list of segments, and a segment in brackets picks an
 * array element by its UId. The overrides resolve that path to a token, then change, add, delete
 * or reorder the data there, using DifferenceItem.Value as JSON text. ChangePropertyValue falls
 * back to AddPropertyValue when the target property is missing. AddPropertyValue in turn hands
 * back to ChangePropertyValue when an existing property holds something other than an array.
 */
namespace Norlelia.Common
{
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Norlelia.Common.Json;

	public class JsonDataDifferenceApplier : BaseJsonDataDifferenceApplier
	{
		#region Methods: Private

		/// <summary>
		/// Consumes one segment per call, recursing into the found element or property value until
		/// the queue's remaining count equals lev. With lev 0 it returns the full target; with lev
		/// 1 it returns the parent of the last segment, so path "A.[x].B" gives the element whose
		/// UId is x. A named segment yields the JProperty, not its value, and a bracketed segment
		/// yields the JObject element. Returns null when any step finds nothing.
		/// </summary>
		private JToken GetTokenByPath(JToken metaDataObject, Queue<string> path, int lev)
		{
			if (metaDataObject == null) {
				return null;
			}
			var name = path.Dequeue();

			if (name[0] == '[') {
				var foundObject = JsonDataDifferencePackage.FindMetaValueByUid(metaDataObject as JArray, name.Trim(new char[] { '[', ']' }));
				if (path.Count != lev) {
					return GetTokenByPath(foundObject, path, lev);
				}
				return foundObject;
			} else {
				var property = Json.Json.FindPropertyByName(metaDataObject as JObject, name);
				if (property == null) {
					return null;
				}
				if (path.Count != lev) {
					return GetTokenByPath(property.Value, path, lev);
				}
				return property;
			}
		}

		private JToken GetTokenByPath(JObject metaDataObject) {
			return GetTokenByPath(metaDataObject, new Queue<string>(DifferenceItem.Path.Split('.')), 0);
		}

		/// <summary>
		/// Callers pass lev 1 here to reach the parent of the last path segment.
		/// </summary>
		private JToken GetTokenByPath(JObject metaDataObject, int lev) {
			return GetTokenByPath(metaDataObject, new Queue<string>(DifferenceItem.Path.Split('.')), lev);
		}

		private string GetLastPropertyName() {
			string[] pathList = DifferenceItem.Path.TrimEnd('\r').Split('.');
			return pathList[pathList.Length - 1];
		}

		/// <summary>
		/// Removes any element whose UId matches the incoming object's UId, then appends the new
		/// value, so a replaced item moves to the end of the array.
		/// </summary>
		private void AddCollectionItem(JArray arrayObject) {
			string uid = Json.Json.FindPropertyByName(Json.Json.Deserialize(DifferenceItem.Value) as JObject, "UId").Value.ToString(Formatting.Indented);
			JObject item = JsonDataDifferencePackage.FindMetaValueByUid(arrayObject, uid);
			if (item != null) {
				arrayObject.Remove(item);
			}
			arrayObject.Add(Json.Json.Deserialize(DifferenceItem.Value));
		}

		/// <summary>
		/// Matches case-insensitively and returns the first hit or null; each element is cast to
		/// JObject.
		/// </summary>
		private JObject GetItemByUid(IEnumerable<JToken> array, string uid) {
			foreach (var item in array) {
				var itemUid = (string)(Json.Json.GetPropertyByName((JObject)item, "UId").Value);
				if (string.Equals(itemUid, uid, System.StringComparison.OrdinalIgnoreCase)) {
					return (JObject)item;
				}
			}
			return null;
		}

		/// <summary>
		/// Compares serialized text, so equality depends on property order and formatting.
		/// </summary>
		private bool ContainsItem(IEnumerable<JToken> array, JToken item) {
			var itemText = item.ToString();
			foreach (var arrayItem in array) {
				var arrayItemText = arrayItem.ToString();
				if (string.Equals(arrayItemText, itemText)) {
					return true;
				}
			}
			return false;
		}
		#endregion

		#region Methods: Protected

		protected override void ChangePropertyValue(JObject metaData) {
			// A bracketed final segment resolves to a JObject, not a JProperty, so it is also
			// routed to the add path.
			var token = GetTokenByPath(metaData) as JProperty;
			if (token == null) {
				AddPropertyValue(metaData);
			} else {
				var deserialized = Json.Json.Deserialize(DifferenceItem.Value);
				var jArray = deserialized as JArray;
				if (jArray != null) {
					token.Value = jArray;
					return;
				}
				var value = deserialized as JObject;
				if (value != null) {
					token.Value = value;
				} else {
					// Values that are neither arrays nor objects are wrapped in a JValue.
					token.Value = new JValue(deserialized);
				}
			}
		}

		protected override void AddPropertyValue(JObject metaData) {
			var foundToken = GetTokenByPath(metaData, 1);
			if (foundToken == null) {
				return;
			}
			// The parent is either an array element or a property whose value must be an object.
			var parentToken = (foundToken as JObject) ?? (JObject)((JProperty)foundToken).Value;
			var property = Json.Json.FindPropertyByName(parentToken, GetLastPropertyName());
			// An existing array is merged: object items replace any element with the same UId and
			// are appended, while other items are appended only if no element has the same text.
			if (property != null) {
				var value = property.Value as JArray;
				if (value == null) {
					ChangePropertyValue(metaData);
					return;
				}
				var jArray = Json.Json.Deserialize(DifferenceItem.Value) as JArray;
				if (jArray != null) {
					foreach (var item in jArray) {
						if (item is JObject) {
							var jObject = item as JObject;
							var existing = GetItemByUid(value, (string)Json.Json.GetPropertyByName(jObject, "UId").Value);
							if (existing != null) {
								value.Remove(existing);
							}
							value.Add(item);
						} else if (!ContainsItem(value, item)) {
							value.Add(item);
						}
					}
					return;
				}
				// A value that is not an array is treated as a single item and inserted by its
				// UId.
				AddCollectionItem(value);
			} else {
				// A missing property is created under its last-segment name with the deserialized
				// value.
				var deserialized = Json.Json.Deserialize(DifferenceItem.Value);
				var jObject = deserialized as JObject;
				if (jObject != null) {
					parentToken.Add(GetLastPropertyName(), jObject);
					return;
				}
				var jArray = deserialized as JArray;
				if (jArray != null) {
					parentToken.Add(GetLastPropertyName(), jArray);
					return;
				}
				parentToken.Add(GetLastPropertyName(), new JValue(deserialized));
			}
		}

		protected override void DeleteProperty(JObject metaData) {
			var foundToken = GetTokenByPath(metaData, 1);
			if (foundToken == null) {
				return;
			}
			var property = foundToken as JProperty;
			// When the parent property holds an array, the last segment is taken as a bracketed
			// UId and that element is removed.
			if (property != null) {
				var jArray = property.Value as JArray;
				if (jArray != null) {
					jArray.Remove(JsonDataDifferencePackage.FindMetaValueByUid(jArray, GetLastPropertyName().Trim(new char[] { '[', ']' })));
					return;
				}
			}
			var parentToken = (foundToken as JObject) ?? (JObject)((JProperty)foundToken).Value;
			parentToken.Remove(GetLastPropertyName());
		}

		/// <summary>
		/// The value "[a,b,c]" lists UIds in their new order. Matching elements come first, unknown
		/// UIds are skipped, and unlisted elements follow in their old order. For example, x,y,z
		/// with "[z,x]" becomes z,x,y.
		/// </summary>
		protected override void ReorderArrayItems(JObject metaData) {
			var token = GetTokenByPath(metaData) as JProperty;
			if (token == null) {
				return;
			}
			var jArray = token.Value as JArray;
			if (jArray == null) {
				// A single non-array value is wrapped so it can be reordered as a one-element
				// array.
				jArray = new JArray();
				jArray.Add(token.Value);
			}
			var array = jArray;
			var newArray = new JArray();
			foreach (var reorderedItem in DifferenceItem.Value.Trim(new char[] { '[', ']' }).Split(',')) {
				var item = JsonDataDifferencePackage.FindMetaValueByUid(array, reorderedItem);
				if (item != null) {
					newArray.Add(item);
				}
			}
			foreach (var item in array) {
				var itemUId = Json.Json.FindPropertyByName((JObject)item, "UId").Value.ToString(Formatting.Indented);
				if (JsonDataDifferencePackage.FindMetaValueByUid(newArray, itemUId) == null) {
					newArray.Add(item);
				}
			}
			token.Value = newArray;
		}
		#endregion
	}
}
