/*
 * Holds the caption and the image of one image list entry; both are created on first access and
 * deep-copied by the copy constructor that Clone uses. The collection passes each item its
 * resource group, and the item binds its caption and image under that group and adds both to the
 * schema's list of localizable values.
 */
namespace Norlelia.Core
{
	using System.Collections.Generic;
	using Norlelia.Common;

	#region Class: ImageListSchemaItem

	/// <summary>
	/// An image of an image list schema: a named, localizable image with a localizable caption.
	/// </summary>
	[MetaType("{8DDF4586-EBAB-4802-A9AF-7292683B28C4}")]
	[DesignModeClass(DefNamePrefix = "Image", ResourceManager = "Norlelia.Core")]
	[DesignModeGroup(Name = "General", Position = 1)]
	[DesignModeProperty(Name = "UId", UsageType = DesignModeUsageType.NotVisible)]
	[DesignModeProperty(Name = "CreatedInSchemaUId", UsageType = DesignModeUsageType.NotVisible)]
	[DesignModeProperty(Name = "ModifiedInSchemaUId", UsageType = DesignModeUsageType.NotVisible)]
	[DesignModeProperty(Name = "Name", Group = "General", Position = 1, IsRequired = true)]
	[DesignModeProperty(Name = "Caption", Group = "General", Position = 2, ValuesProvider = "LocalizableStringProvider",
		Editor = "xtype=localizabletextedit", ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
	[DesignModeProperty(Name = "Image", Group = "General", Position = 3, ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
	public class ImageListSchemaItem : MetaItem
	{

		#region Fields: Private

		private LocalizableString _caption;
		private LocalizableImage _image;

		#endregion

		#region Constructors: Public

		public ImageListSchemaItem() {
		}

		public ImageListSchemaItem(ImageListSchemaItem source) : base(source) {
			// Copies are made through the value copy constructors so the clone shares no value
			// with the source; a value that was never created stays null.
			_caption = source._caption == null ? null : new LocalizableString(source._caption);
			_image = source._image == null ? null : new LocalizableImage(source._image);
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Caption of the image.
		/// </summary>
		public LocalizableString Caption {
			get {
				// Setting null is allowed; the next read then creates an empty string in its
				// place.
				return _caption ?? (_caption = new LocalizableString());
			}
			set {
				_caption = value;
			}
		}

		/// <summary>
		/// The image.
		/// </summary>
		public LocalizableImage Image {
			get {
				return _image ?? (_image = new LocalizableImage());
			}
			set {
				_image = value;
			}
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Binds the caption and the image to their resources: "{group}.Caption" and "{group}.Image".
		/// </summary>
		internal void InitializeLocalizableValues(IResourceStorage storage, string resourceManagerName,
				string resourceGroupName, bool resetCachedValues) {
			// Calling this creates both values if they are missing, so each item ends up with a
			// caption and an image bound to resources.
			Caption.SetResourceInfo(storage, resourceManagerName,
				StringUtilities.ConcatIfNotEmpty(resourceGroupName, "Caption", "."), resetCachedValues);
			Image.SetResourceInfo(storage, resourceManagerName,
				StringUtilities.ConcatIfNotEmpty(resourceGroupName, "Image", "."), resetCachedValues);
		}

		internal void GetLocalizableValues(ICollection<LocalizableValue> values) {
			// Both values are added every time, created empty if they were absent.
			values.Add(Caption);
			values.Add(Image);
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new ImageListSchemaItem(this);
		}

		#endregion

	}

	#endregion

}
