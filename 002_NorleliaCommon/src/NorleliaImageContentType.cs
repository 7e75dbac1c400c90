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
		/// <summary>A vector image.</summary>
		Vector = 2,
		/// <summary>A raster image.</summary>
		Raster = 3,
		/// <summary>A bitmap image.</summary>
		bmp = 4,
		/// <summary>An SVG image.</summary>
		svg = 5,
		/// <summary>An SVG image.</summary>
		Svg = svg
	}

	#endregion

}
