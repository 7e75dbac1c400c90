namespace Norlelia.Core
{

	#region Using Directives

	using System.Collections.Generic;
	using System.Globalization;

	using Norlelia.Common;

	#endregion

	///<summary>
	/// Represents the collection of strings.
	///</summary>
	public class SchemaLocalizableStringCollection: FactoryMetaItemCollection<SchemaLocalizableString>
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaLocalizableStringCollection"/> class.
		/// </summary>
		public SchemaLocalizableStringCollection() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaLocalizableStringCollection"/> class.
		/// </summary>
		/// <param name="source">Collection of metastrokes.</param>
		public SchemaLocalizableStringCollection(SchemaLocalizableStringCollection source) {
			// Each item is copied so the clone and the source never share string instances.
			ParentMetaSchema = source.ParentMetaSchema;
			foreach (SchemaLocalizableString item in source) {
				Add(new SchemaLocalizableString(item));
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SchemaLocalizableStringCollection"/> class.
		/// </summary>
		/// <param name="parentMetaSchema">Meta description of the parent scheme.</param>
		/// <param name="localizableStrings">List of localized schema line items.</param>
		public SchemaLocalizableStringCollection(MetaSchema parentMetaSchema,
			params SchemaLocalizableString[] localizableStrings) {
			ParentMetaSchema = parentMetaSchema;
			foreach (SchemaLocalizableString item in localizableStrings) {
				Add(new SchemaLocalizableString(item));
			}
		}

		#endregion

		#region Methods: Protected

		///<summary>
		/// Adds the <paramref name="item"/> to the <see cref="SchemaLocalizableStringCollection"/>.
		///</summary>
		///<param name="index">Insert position.</param>
		///<param name="item">Object being added to the collection.</param>
		protected override void InsertItem(int index, SchemaLocalizableString item) {
			// Items keep an explicit parent schema; only unowned items adopt this collection's
			// schema.
			if (item.ParentMetaSchema == null) {
				item.ParentMetaSchema = ParentMetaSchema;
			}
			if (item.CreatedInSchemaUId.IsEmpty()) {
				// A new item with no origin is marked as created and modified in the parent
				// schema; this needs ParentMetaSchema to be set.
				item.CreatedInSchemaUId = item.ModifiedInSchemaUId = ParentMetaSchema.UId;
			}
			base.InsertItem(index, item);
		}

		///<summary>
		/// Removes the <see cref="SchemaLocalizableString"/> object with the specified index from the
		/// <see cref="SchemaLocalizableStringCollection"/> collection.
		///</summary>
		///<param name="index">Removed object index.</param>
		protected override void RemoveItem(int index) {
			var item = this[index];
			// The parent link is cleared only after removal so the item is detached from this
			// collection.
			base.RemoveItem(index);
			item.ParentMetaSchema = null;
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Associates the collection of strings of the scheme with the localization manager of resources.
		/// </summary>
		/// <param name="storage">Local resource store.</param>
		/// <param name="resourceManagerName">Name of local resource manager.</param>
		/// <param name="resourceGroupName">Name of the local resource group.</param>
		/// <param name="resetCachedValues">Flag for resetting the marker for the first load of strings from metadata.</param>
		internal void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
			string resourceGroupName, bool resetCachedValues = false) {
			foreach (SchemaLocalizableString item in this) {
				// Each string gets its own group, e.g. group "Schema" and item "Caption" give
				// "Schema.Caption".
				item.InitializeLocalizableValues(storage, resourceManagerName, resourceGroupName + '.' + item.Name, resetCachedValues);
			}
		}

		/// <summary>
		/// Gets a collection of all meta-objects of meta-collections nested in the collection of strings.
		/// </summary>
		/// <param name="metaItems">A collection of meta-items of nested meta-collections.</param>
		internal void GetMetaItems(ICollection<IMetaItem> metaItems) {
			foreach (SchemaLocalizableString item in this) {
				metaItems.Add(item);
			}
		}

		internal void GetLocalizableValues(ICollection<LocalizableValue> values) {
			foreach (SchemaLocalizableString item in this) {
				item.GetLocalizableValues(values);
			}
		}

		internal void LoadLocalizableValues() {
			// Loads values for every culture known to the resource storage.
			LoadLocalizableValues(GeneralResourceStorage.Cultures);
		}

		internal void LoadLocalizableValues(IEnumerable<CultureInfo> culturesInfo) {
			foreach (SchemaLocalizableString item in this) {
				item.LoadLocalizableValues(culturesInfo);
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		public object Clone() {
			return new SchemaLocalizableStringCollection(this);
		}

		/// <summary>
		/// Gets the <see cref="LocalizableString"/> object with the specified <paramref name="name"/>.
		/// </summary>
		/// <param name="name">Name of the object being searched for.</param>
		/// <returns>Search Result Object.</returns>
		public LocalizableString FindValueByName(string name) {
			ValidateUtilities.CheckArgumentNullOrEmpty(name, "name");
			foreach (SchemaLocalizableString item in this) {
				// Names are matched ordinally and case-sensitively; the first match wins when
				// names repeat.
				if (string.CompareOrdinal(item.Name, name) == 0) {
					return item.Value;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the <see cref="LocalizableString"/> object with the specified <paramref name="name"/>.
		/// </summary>
		/// <param name="name">Name of the object being searched for.</param>
		/// <returns>Search Result Object.</returns>
		public LocalizableString GetValueByName(string name) {
			ValidateUtilities.CheckArgumentNullOrEmpty(name, "name");
			foreach (SchemaLocalizableString item in this) {
				if (string.CompareOrdinal(item.Name, name) == 0) {
					return item.Value;
				}
			}
			// Unlike FindValueByName, a missing name is an error here rather than null.
			throw new ItemNotFoundException(
				new LocalizableString("Norlelia.Core", "SchemaLocalizableStringCollection.Exception.LocalizableStringNotFoundBy.Name"), new [] { name });
		}
		#endregion
	}
}
