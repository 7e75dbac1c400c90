/*
 * Manages image list schemas in the Norlelia.Configuration namespace and names their item type
 * ImageList; a new default schema is an empty ImageListSchema owned by this manager.
 */
namespace Norlelia.Core
{
	using Norlelia.Common;

	#region Class: ImageListSchemaManager

	/// <summary>
	/// Manager of the image list schemas.
	/// </summary>
	public class ImageListSchemaManager : SchemaManager<ImageListSchema>
	{

		#region Constructors: Public

		public ImageListSchemaManager() {
			Namespace = "Norlelia.Configuration";
		}

		#endregion

		#region Properties: Protected

		protected override string ItemTypeName {
			get {
				return "ImageList";
			}
		}

		#endregion

		#region Properties: Public

		public override string ItemCaption {
			get {
				// A new localizable string is built on each read.
				return new LocalizableString("Norlelia.Core", "ImageListSchemaManager.ItemCaption");
			}
		}

		#endregion

		#region Methods: Protected

		protected override ImageListSchema InitializeDefSchema() {
			return new ImageListSchema(this);
		}

		#endregion

	}

	#endregion

}
