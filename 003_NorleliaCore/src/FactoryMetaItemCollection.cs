namespace Norlelia.Core
{
	using Norlelia.Common;

	#region Class: FactoryMetaItemCollection

	/// <summary>
	/// Collection of meta items that creates its own items when it reads them from metadata.
	/// </summary>
	/// <typeparam name="T">Type of the items.</typeparam>
	public class FactoryMetaItemCollection<T> : MetaItemCollection<T> where T : MetaItem, new()
	{

		#region Methods: Public

		/// <summary>
		/// Creates a new item of the collection's type, bound to the collection's schema.
		/// </summary>
		public virtual T CreateItem() {
			return new T {
				ParentMetaSchema = ParentMetaSchema
			};
		}

		/// <summary>
		/// Writes each item as one object of the current collection.
		/// </summary>
		public virtual void WriteMetaData(DataWriter writer) {
			foreach (T item in this) {
				writer.WriteStartObject();
				item.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		/// <summary>
		/// Replaces the items with those read from the current collection of the reader.
		/// </summary>
		public virtual void ReadMetaData(DataReader reader) {
			Clear();
			while (reader.ReadNextCollectionItem()) {
				reader.ReadInto();
				T item = CreateItem();
				Add(item);
				item.ReadMetaData(reader);
				reader.ReadOut();
			}
		}

		#endregion

	}

	#endregion

}
