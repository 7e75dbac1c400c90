/*
 * Holds a list of loosely typed values and writes it through DataWriter as a collection of
 * objects, each with the type name under "t" and the value under "v". Deserialize reads that shape
 * back and uses the type name to choose how each value is read. Create checks each item's type,
 * while the constructors and the List methods accept anything.
 */
namespace Norlelia.Common
{
	using System;
	using System.Collections.Generic;

	#region Class: ObjectList

	/// <summary>
	/// A serializable list of values of the types that <see cref="ObjectListUtilities.IsTypeSupported"/> admits.
	/// </summary>
	public class ObjectList : List<object>, ISerializableObject
	{

		#region Constants: Private

		private const string CollectionKey = "c";
		private const string TypeKey = "t";
		private const string ValueKey = "v";

		#endregion

		#region Constructors: Public

		public ObjectList() {
		}

		public ObjectList(IEnumerable<object> items) : base(items) {
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Creates a list of <paramref name="items"/>.
		/// </summary>
		/// <exception cref="UnsupportedTypeException">An item has a type that is not supported.</exception>
		public static ObjectList Create(IEnumerable<object> items) {
			ValidateUtilities.CheckArgumentNull(items, nameof(items));
			var result = new ObjectList();
			foreach (object item in items) {
				// A null item passes the check as a string, so nulls are accepted; Serialize types
				// them the same way.
				Type type = item?.GetType() ?? typeof(string);
				if (!ObjectListUtilities.IsTypeSupported(type)) {
					throw new UnsupportedTypeException(type);
				}
				result.Add(item);
			}
			return result;
		}

		public void Serialize(DataWriter dataWriter) {
			dataWriter.WriteStartCollection(CollectionKey);
			foreach (object item in this) {
				Type type = item?.GetType() ?? typeof(string);
				dataWriter.WriteStartObject();
				dataWriter.WriteValue(TypeKey, ReflectionUtilities.GetTypeNameWithoutAssemblyDetails(type), null);
				if (item is ISerializableObject serializableObject) {
					dataWriter.WriteSerializableObjectValue(ValueKey, serializableObject);
				} else if (item is TimeSpan timeSpan) {
					// A TimeSpan is stored as its total milliseconds, e.g. 1.5 seconds becomes
					// 1500.0, which Deserialize turns back with TimeSpan.FromMilliseconds.
					dataWriter.WriteValue(ValueKey, typeof(double), timeSpan.TotalMilliseconds, null);
				} else {
					dataWriter.WriteValue(ValueKey, type, item, null);
				}
				dataWriter.WriteFinishObject();
			}
			dataWriter.WriteFinishCollection();
		}

		public void Deserialize(DataReader dataReader) {
			// Nothing is read, and the list is left as it is, unless the reader stands on the
			// collection key.
			if (dataReader.CurrentName != CollectionKey) {
				return;
			}
			while (dataReader.ReadNextCollectionItem()) {
				dataReader.ReadInto();
				// Throws when the written type name cannot be loaded.
				Type type = Type.GetType(dataReader.GetStringValue(), true);
				dataReader.Read();
				if (typeof(ISerializableObject).IsAssignableFrom(type)) {
					Add(dataReader.ReadSerializableObjectValue());
				} else if (type == typeof(TimeSpan)) {
					Add(TimeSpan.FromMilliseconds(dataReader.GetDoubleValue()));
				} else {
					// A missing value entry yields a null item.
					Add(dataReader.CurrentName == ValueKey ? dataReader.GetValue(type) : null);
				}
				dataReader.ReadOut();
			}
			dataReader.Read();
		}

		#endregion

	}

	#endregion

}
