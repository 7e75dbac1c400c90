namespace Norlelia.Core
{
	using System;
	using System.Globalization;
	using Norlelia.Common;

	#region Class: ImageDecorator

	/// <summary>
	/// Describes an image of a client unit schema for the client: the address under which the resource handler
	/// (norlelia.axd, source "scs") serves the image of the schema by its name.
	/// </summary>
	internal class ImageDecorator : IImageDecorator
	{

		#region Constants: Private

		private const string ImageUrlFormat = "./norlelia.axd?s=scs&sn={0}&r={1}";

		#endregion

		#region Methods: Public

		public string GetImageDescriptor(ImageListSchemaItem image, string schemaName, CultureInfo culture) {
			ValidateUtilities.CheckArgumentNull(image, "image");
			ValidateUtilities.CheckArgumentNullOrEmpty(schemaName, "schemaName");
			return string.Format(ImageUrlFormat, Uri.EscapeDataString(schemaName), Uri.EscapeDataString(image.Name));
		}

		#endregion

	}

	#endregion

}
