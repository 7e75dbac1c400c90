/*
 * A list of composite objects that serializes as a collection named "c", each item wrapped in its
 * own object, and rebuilds items on deserialization through a factory created once for TObject.
 */
using System;
using System.Collections.Generic;

namespace Norlelia.Common
{
	public class CompositeObjectList<TObject> : List<TObject>, ICompositeObjectList<TObject>, ISerializableObject
		where TObject: ICompositeObject, ISerializableObject
	{
		public CompositeObjectList() {
		}

		public CompositeObjectList(IEnumerable<TObject> source) : base(source) {

		}

		private const string CollectionKey = "c";

		private static readonly Func<TObject> _factory = ReflectionUtilities.GetInstanceFactory<TObject>(typeof(TObject));

		public void Serialize(DataWriter dataWriter) {
			dataWriter.WriteStartCollection(CollectionKey);
			foreach (var item in this) {
				dataWriter.WriteStartObject();
				item.Serialize(dataWriter);
				dataWriter.WriteFinishObject();
			}
			dataWriter.WriteFinishCollection();
		}

		public void Deserialize(DataReader dataReader) {
			// If the reader is not on "c", nothing is read and the list stays as it was; otherwise
			// new items are appended to any existing contents.
			if (dataReader.CurrentName != CollectionKey) {
				return;
			}
			while (dataReader.ReadNextCollectionItem()) {
				dataReader.ReadInto();
				var item = _factory();
				item.Deserialize(dataReader);
				Add(item);
				dataReader.ReadOut();
			}
			dataReader.Read();
		}

	}
}
