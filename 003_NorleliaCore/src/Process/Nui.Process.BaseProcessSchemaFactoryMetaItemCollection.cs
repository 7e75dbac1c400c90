/*
 * Collection of process schema items that writes each item as its own metadata object. On read, it
 * rebuilds each item from the type name stored in that object. Types are created by reflection
 * from the assembly of the concrete collection class, unless a derived class overrides
 * CreateItemInstance.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using Norlelia.Common;

	/// <summary>
	/// Represents the factory meta item collection of process schema items
	/// that creates its items by the type name stored in the metadata.
	/// </summary>
	public class BaseProcessSchemaFactoryMetaItemCollection<T> : FactoryMetaItemCollection<T>
			where T : BaseProcessSchemaItem, new() {

		private Type _type;
		private Type Type {
			get {
				return _type ?? (_type = GetType());
			}
		}

		private Assembly Assembly {
			get {
				return Type.Assembly;
			}
		}

		protected T CreateItem(DataReader reader) {
			T item;
			// The stored type name is used only if it is the current value when the object is
			// entered; otherwise the base collection's default item creation is used.
			if (reader.CurrentName == BaseProcessSchemaItem.TypeNamePropertyName) {
				string typeName = reader.GetStringValue();
				item = CreateItemInstance(typeName);
			} else {
				item = CreateItem();
			}
			Type itemType = item.GetType();
			// Name starts as the short type name, and the item's own metadata, read later in
			// ReadMetaData, may replace it.
			item.Name = itemType.Name;
			return item;
		}

		protected virtual T CreateItemInstance(string typeName) {
			// The name must be a full type name found in this assembly; if it is not found,
			// CreateInstance returns null and CreateItem fails at GetType.
			return (T)Assembly.CreateInstance(typeName);
		}

		internal void GetMetaItems(ICollection<IMetaItem> metaItems) {
			using (IEnumerator<T> enumerator = GetEnumerator()) {
				while (enumerator.MoveNext()) {
					enumerator.Current.GetMetaItems(metaItems);
				}
			}
		}

		#region Methods: Public

		public override void WriteMetaData(DataWriter writer) {
			foreach (T item in this) {
				writer.WriteStartObject();
				item.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		public override void ReadMetaData(DataReader reader) {
			// Reading replaces the contents instead of appending.
			Clear();
			while (reader.ReadNextCollectionItem()) {
				reader.ReadInto();
				T item = CreateItem(reader);
				Add(item);
				// The item is added before its own metadata is read; ReadOut then leaves the
				// item's object.
				item.ReadMetaData(reader);
				reader.ReadOut();
			}
		}

		#endregion
	}

} 
