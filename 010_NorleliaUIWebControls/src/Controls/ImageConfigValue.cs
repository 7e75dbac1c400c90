namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System.Collections.Generic;
	using Norlelia.Common.Json;

	#endregion

	#region Class: ImageConfigValue

	/// <summary>
	/// The image of an item in a client configuration: a resource image of the web controls, or
	/// an image of a named image list.
	/// </summary>
	public class ImageConfigValue : ConfigValue
	{
		#region Constants: Public

		public const string ConfigName = "imageConfig";

		public const string ResourceManagerName = "Norlelia.UI.WebControls";

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Creates the value of a resource image of the web controls.
		/// </summary>
		/// <param name="resourceItemName">Name of the image resource, such as "filteredit.png".</param>
		public ImageConfigValue(string resourceItemName)
			: base(ConfigName, Json.Serialize(new Dictionary<string, string> {
				{ "source", ControlImageSource.ResourceManager.ToString() },
				{ "resourceManagerName", ResourceManagerName },
				{ "resourceItemName", resourceItemName }
			})) {
		}

		/// <summary>
		/// Creates the value of an image of a named image list.
		/// </summary>
		/// <param name="imageList">Name of the image list.</param>
		/// <param name="imageName">Name of the image in the list.</param>
		public ImageConfigValue(string imageList, string imageName)
			: base(ConfigName, Json.Serialize(new Dictionary<string, string> {
				{ "source", ControlImageSource.ImageList.ToString() },
				{ "imageList", imageList },
				{ "imageName", imageName }
			})) {
		}

		#endregion
	}

	#endregion
}
