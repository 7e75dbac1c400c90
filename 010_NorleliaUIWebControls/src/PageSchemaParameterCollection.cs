namespace Norlelia.UI.WebControls
{
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core;

	#region Class: PageSchemaParameterCollection

	/// <summary>
	/// Collection of page schema parameters.
	/// </summary>
	public class PageSchemaParameterCollection : FactoryMetaItemCollection<PageSchemaParameter>
	{

		#region Constructor: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="PageSchemaParameterCollection"/> class.
		/// </summary>
		public PageSchemaParameterCollection(PageSchema pageSchema) {
			// Items added later get this schema as their PageSchema in InsertItem.
			ParentMetaSchema = pageSchema;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PageSchemaParameterCollection"/> class.
		/// </summary>
		public PageSchemaParameterCollection(PageSchemaParameterCollection source) {
			ParentMetaSchema = source.ParentMetaSchema;
			foreach (PageSchemaParameter parameter in source) {
				// Each parameter is copied through the copying constructor, so the new collection
				// owns separate parameter objects.
				Add(new PageSchemaParameter(parameter));
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Performs additional logic over the elements being inserted in the collection.
		/// </summary>
		/// <param name="index">The index of the element in the collection.</param>
		/// <param name="item">The inserted element.</param>
		protected override void InsertItem(int index, PageSchemaParameter item) {
			var pageSchema = ParentMetaSchema as PageSchema;
			if (pageSchema != null) {
				// PageSchema is set before the base insert so the item refers to its schema once
				// it is in the collection; a non-page parent leaves it untouched.
				item.PageSchema = pageSchema;
			}
			base.InsertItem(index, item);
		}

		/// <summary>
		/// Performs additional logic over the removed elements.
		/// </summary>
		/// <param name="index">Index of the removed element.</param>
		protected override void RemoveItem(int index) {
			// The item is taken before removal because the index no longer refers to it
			// afterwards; its parent link is cleared so it no longer counts as belonging to the
			// schema.
			var removingItem = this[index];
			base.RemoveItem(index);
			removingItem.ParentMetaSchema = null;
		}

		/// <summary>
		/// Adds meta elements into collection.
		/// </summary>
		/// <param name="metaItems">Meta elements.</param>
		internal void GetMetaItems(ICollection<IMetaItem> metaItems) {
			foreach (PageSchemaParameter parameter in this) {
				metaItems.Add(parameter);
			}
		}

		/// <summary>
		/// Initializes collection's localizable values.
		/// </summary>
		/// <param name="storage">Resource storage.</param>
		/// <param name="resourceManagerName">Resource manager name.</param>
		/// <param name="resourceGroupName">Resource group.</param>
		protected internal virtual void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
			string resourceGroupName) {
			// Parameters get the group "<group>.Parameters", or just "Parameters" when the group
			// is empty.
			string baseResourceGroupName = StringUtilities.ConcatIfNotEmpty(new[] {resourceGroupName, "Parameters"}, ".");
			foreach (PageSchemaParameter parameter in this) {
				parameter.InitializeLocalizableValues(storage, resourceManagerName, baseResourceGroupName);
			}
		}

		/// <summary>
		/// Initializes collection's localizable values.
		/// </summary>
		/// <param name="storage">Resource storage.</param>
		/// <param name="resourceManagerName">Resource manager name.</param>
		/// <param name="resourceGroupName">Resource group.</param>
		protected internal virtual void ReInitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
				string resourceGroupName) {
			string baseResourceGroupName = StringUtilities.ConcatIfNotEmpty(new[] {resourceGroupName, "Parameters"}, ".");
			foreach (PageSchemaParameter parameter in this) {
				parameter.ReInitializeLocalizableValues(storage, resourceManagerName, baseResourceGroupName);
			}
		}

		/// <summary>
		/// Returns localizable values.
		/// </summary>
		protected internal virtual void GetLocalizableValues(ICollection<LocalizableValue> values) {
			foreach (PageSchemaParameter parameter in this) {
				parameter.GetLocalizableValues(values);
			}
		}

		/// <summary>
		/// Load object data from resource dictionary.
		/// </summary>
		protected internal virtual void LoadLocalizableValues() {
			foreach (PageSchemaParameter parameter in this) {
				parameter.LoadLocalizableValues();
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Copies parameters using copying constructor.
		/// </summary>
		/// <returns>Copy result.</returns>
		public object Clone() {
			return new PageSchemaParameterCollection(this);
		}

		/// <summary>
		/// Returns a value indicating whether a parameter with the specified name already exists in the collection.
		/// </summary>
		/// <param name="name">Parameter name.</param>
		/// <returns>Parameter existence flag.</returns>
		public bool ExistsByName(string name) {
			foreach (PageSchemaParameter parameter in this) {
				// Names are compared ordinally, so "Id" and "id" count as different names.
				if (string.Equals(parameter.Name, name, System.StringComparison.Ordinal)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Получение уникального имени для параметра.
		/// </summary>
		/// <param name="name">Название параметра.</param>
		/// <returns>Уникальное имя.</returns>
		public string GetUniqueName(string name) {
			string uniqueName = name;
			int copyNumber = 0;
			// Numbers are appended to the name built so far, not the original: if "Param" and
			// "Param1" exist, the result is "Param12".
			while (ExistsByName(uniqueName)) {
				uniqueName = uniqueName + ++copyNumber;
			}
			return uniqueName;
		}

		/// <summary>
		/// Ищет параметр по заголовку.
		/// </summary>
		/// <param name="caption">Заголовок.</param>
		/// <returns>Параметр.</returns>
		public PageSchemaParameter FindByCaption(string caption) {
			foreach (PageSchemaParameter parameter in this) {
				// Compares the caption's current string value ordinally and returns the first
				// match, or null when none matches.
				if (string.CompareOrdinal(parameter.Caption, caption) == 0) {
					return parameter;
				}
			}
			return null;
		}

		#endregion
	}

	#endregion
}
