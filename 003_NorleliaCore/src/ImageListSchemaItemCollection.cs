/*
 * Keeps the image items of one schema, copying items deeply and stamping each inserted item with
 * the owning schema. It walks its items to bind each one to resources under the item's own name
 * and to gather their localizable values.
 */
namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#region Class: ImageListSchemaItemCollection

	/// <summary>
	/// Collection of the images of a schema.
	/// </summary>
	public class ImageListSchemaItemCollection : UniqueNameMetaItemCollection<ImageListSchemaItem>, ICloneable
	{

		#region Constructors: Public

		public ImageListSchemaItemCollection() {
		}

		public ImageListSchemaItemCollection(ImageListSchemaItemCollection source) {
			ParentMetaSchema = source.ParentMetaSchema;
			foreach (ImageListSchemaItem item in source) {
				Add(new ImageListSchemaItem(item));
			}
		}

		#endregion

		#region Methods: Protected

		protected override void InsertItem(int index, ImageListSchemaItem item) {
			// An item that already has a parent or a CreatedInSchemaUId keeps it, so copied items
			// are not restamped; a new item without them gets both the created and the modified
			// stamp set to the parent schema's UId.
			if (item.ParentMetaSchema == null) {
				item.ParentMetaSchema = ParentMetaSchema;
			}
			if (item.CreatedInSchemaUId == Guid.Empty && ParentMetaSchema != null) {
				item.CreatedInSchemaUId = item.ModifiedInSchemaUId = ParentMetaSchema.UId;
			}
			base.InsertItem(index, item);
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Binds each image to its resources under "{group}.{image name}".
		/// </summary>
		internal void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
				string resourceGroupName, bool resetCachedValues) {
			foreach (ImageListSchemaItem item in this) {
				item.InitializeLocalizableValues(storage, resourceManagerName,
					StringUtilities.ConcatIfNotEmpty(resourceGroupName, item.Name, "."), resetCachedValues);
			}
		}

		internal void GetLocalizableValues(ICollection<LocalizableValue> values) {
			foreach (ImageListSchemaItem item in this) {
				item.GetLocalizableValues(values);
			}
		}

		#endregion

		#region Methods: Public

		public object Clone() {
			return new ImageListSchemaItemCollection(this);
		}

		#endregion

	}

	#endregion

}
