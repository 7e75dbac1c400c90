/*
 * Holds one image list schema: its parent schema, kept as a UId and resolved lazily through the
 * manager, and its image items, which are read from and written to meta data under HG1 and HG2.
 * Once all meta data values are applied, the items are bound to resources under the schema's group
 * and their values are loaded. Cloning goes through the copy constructor, which copies the items
 * one by one.
 */
namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#region Class: ImageListSchema

	/// <summary>
	/// Schema of a list of localizable images.
	/// </summary>
	[MetaType("{F47BB642-F346-4854-8935-77F9130B7F3D}")]
	[DesignModeGroup(Name = "General", Position = 1)]
	[DesignModeClass(ResourceManager = "Norlelia.Core", OverrideResources = true)]
	[DesignModeProperty(Name = "Name", Group = "General", Position = 2, IsRequired = true)]
	[DesignModeProperty(Name = "Caption", Group = "General", Position = 1, ResourceManager = "Norlelia.Core",
		ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
	[DesignModeProperty(Name = "Description", Group = "General", Position = 3,
		UsageType = DesignModeUsageType.Advanced, AllowEditInherited = true)]
	[DesignModeProperty(Name = "Items", UsageType = DesignModeUsageType.None, MetaPropertyName = ItemsPropertyName)]
	public class ImageListSchema : Schema, ISchemaManagerSchema<ImageListSchema>
	{

		#region Constants: Private

		private const string ParentSchemaUIdPropertyName = "HG1";
		private const string ItemsPropertyName = "HG2";

		#endregion

		#region Fields: Private

		private readonly ImageListSchemaManager _imageListSchemaManager;
		/// <summary>
		/// Both property setters keep _parentSchemaUId and _parentSchema in step;
		/// _isParentSchemaInitialized tells whether _parentSchema is valid for the current UId, so
		/// a null lookup result is cached too.
		/// </summary>
		private Guid _parentSchemaUId;
		private bool _isParentSchemaInitialized;
		private ImageListSchema _parentSchema;
		private ImageListSchemaItemCollection _items;

		#endregion

		#region Constructors: Public

		public ImageListSchema(ImageListSchemaManager imageListSchemaManager) : base(imageListSchemaManager) {
			_imageListSchemaManager = imageListSchemaManager;
		}

		public ImageListSchema(ImageListSchema source) : base(source) {
			_imageListSchemaManager = source._imageListSchemaManager;
			// Going through the setter leaves the parent to be resolved again on first access
			// instead of sharing the source's cached instance.
			ParentSchemaUId = source.ParentSchemaUId;
			if (source._items != null) {
				// Items are copied only if the source has created its collection; the initializer
				// then points the copy's collection at this schema.
				_items = new ImageListSchemaItemCollection(source._items) { ParentMetaSchema = this };
			}
		}

		#endregion

		#region Properties: Public

		public override IManager Manager {
			get {
				return _imageListSchemaManager;
			}
		}

		public ImageListSchemaManager ImageListSchemaManager {
			get {
				return _imageListSchemaManager;
			}
		}

		/// <summary>
		/// Unique identifier of the parent schema.
		/// </summary>
		public Guid ParentSchemaUId {
			get {
				return _parentSchemaUId;
			}
			set {
				_parentSchemaUId = value;
				_parentSchema = null;
				_isParentSchemaInitialized = false;
			}
		}

		/// <summary>
		/// The parent schema. Resolved once and cached until the parent is set again.
		/// </summary>
		public ImageListSchema ParentSchema {
			get {
				if (!_isParentSchemaInitialized) {
					// An empty UId means no parent; an unknown UId resolves to null, and that null
					// is kept until ParentSchemaUId or ParentSchema is set again.
					_parentSchema = _parentSchemaUId == Guid.Empty ? null
						: ImageListSchemaManager.FindInstanceByUId(_parentSchemaUId);
					_isParentSchemaInitialized = true;
				}
				return _parentSchema;
			}
			set {
				_parentSchemaUId = value == null ? Guid.Empty : value.UId;
				_parentSchema = value;
				_isParentSchemaInitialized = true;
			}
		}

		/// <summary>
		/// Images of the list.
		/// </summary>
		public ImageListSchemaItemCollection Items {
			get {
				return _items ?? (_items = new ImageListSchemaItemCollection { ParentMetaSchema = this });
			}
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case ParentSchemaUIdPropertyName:
					ParentSchemaUId = reader.GetGuidValue();
					break;
				case ItemsPropertyName:
					// The items form a nested collection, read between ReadInto and ReadOut.
					reader.ReadInto();
					Items.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		protected override void CompleteApplyingMetaDataValues() {
			base.CompleteApplyingMetaDataValues();
			// Runs after all values, including the HG2 items, have been read, so every item is
			// bound to its resources before values are loaded.
			InitializeLocalizableValues();
			LoadLocalizableValues();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Binds the localizable values of the schema and its images to their resources.
		/// </summary>
		public override void InitializeLocalizableValues(string resourceManagerName, string resourceGroupName) {
			base.InitializeLocalizableValues(resourceManagerName, resourceGroupName);
			// Items are bound only when the collection holds some; with a group G, an item named
			// Logo ends up under G.Items.Logo.Caption and G.Items.Logo.Image, and cached values
			// are not reset.
			if (_items != null && _items.Count > 0) {
				_items.InitializeLocalizableValues(Storage, resourceManagerName,
					StringUtilities.ConcatIfNotEmpty(resourceGroupName, "Items", "."), false);
			}
		}

		public override void GetLocalizableValues(ICollection<LocalizableValue> values, bool includeInherited) {
			base.GetLocalizableValues(values, includeInherited);
			if (_items != null) {
				_items.GetLocalizableValues(values);
			}
		}

		/// <summary>
		/// Assigns the parent schema; returns false if it is already the parent.
		/// </summary>
		public bool AssignParentSchema(ImageListSchema parentSchema) {
			// Only a non-null parent with the current UId counts as no change; passing null always
			// clears the parent and returns true, even when there was no parent.
			if (parentSchema != null && parentSchema.UId == ParentSchemaUId) {
				return false;
			}
			ParentSchema = parentSchema;
			return true;
		}

		public override object Clone() {
			return new ImageListSchema(this);
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(ParentSchemaUIdPropertyName, ParentSchemaUId, Guid.Empty);
			// Empty or never-created item collections are not written, which matches the Items
			// getter, since it yields an empty collection when nothing was read.
			if (_items != null && _items.Count > 0) {
				writer.WriteStartCollection(ItemsPropertyName);
				_items.WriteMetaData(writer);
				writer.WriteFinishCollection();
			}
		}

		/// <summary>
		/// Finds the image with the given identifier; returns null if there is none.
		/// </summary>
		public ImageListSchemaItem FindItemByUId(Guid uid) {
			// Goes through Items, so calling it creates an empty collection when none exists yet.
			return Items.FindByUId(uid);
		}

		#endregion

	}

	#endregion

}
