namespace Norlelia.Core
{

	#region Enum: LocalizableResourceType

	/// <summary>
	/// Type of a localizable resource value as it is stored (SysLocalizableValue.ResourceType).
	/// </summary>
	public enum LocalizableResourceType
	{
		/// <summary>
		/// A string.
		/// </summary>
		String = 0,

		/// <summary>
		/// A raster image.
		/// </summary>
		Image = 1,

		/// <summary>
		/// An SVG image.
		/// </summary>
		SvgImage = 2,

		/// <summary>
		/// Binary data of an application resource, compared as a stream like an image.
		/// </summary>
		App = 3,

		/// <summary>
		/// A string value (same as <see cref="String"/>).
		/// </summary>
		Value = String,

		/// <summary>
		/// String values, the ones translated (same as <see cref="String"/>).
		/// </summary>
		Values = String,

		/// <summary>
		/// A vector image (same as <see cref="SvgImage"/>).
		/// </summary>
		Vector = SvgImage,

		/// <summary>
		/// A raster image (same as <see cref="Image"/>).
		/// </summary>
		Raster = Image
	}

	#endregion

}
