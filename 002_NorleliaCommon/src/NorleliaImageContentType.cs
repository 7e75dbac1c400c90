namespace Norlelia.Common
{

	#region Enum: NorleliaImageContentType

	/// <summary>
	/// What an image holds.
	/// </summary>
	public enum NorleliaImageContentType
	{
		/// <summary>Raw bytes of an image file (e.g. SVG) that are not decoded.</summary>
		Data = 0,
		/// <summary>A decoded raster image.</summary>
		Image = 1,
		/// <summary>A vector image: its file's bytes, kept undecoded (same as <see cref="Data"/>).</summary>
		Vector = Data,
		/// <summary>A raster image (same as <see cref="Image"/>).</summary>
		Raster = Image,
		/// <summary>A bitmap image (same as <see cref="Image"/>).</summary>
		bmp = Image,
		/// <summary>An SVG image (same as <see cref="Data"/>).</summary>
		svg = Data,
		/// <summary>An SVG image.</summary>
		Svg = svg
	}

	#endregion

}
