namespace Norlelia.Common
{
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;

	#region Class: GraphicUtilities

	/// <summary>
	/// Methods that work with images.
	/// </summary>
	public static class GraphicUtilities
	{

		#region Methods: Public

		/// <summary>
		/// Returns the bytes of <paramref name="image"/> in its own format (PNG when it has none).
		/// </summary>
		public static byte[] ToByteArray(this Image image) {
			ValidateUtilities.CheckArgumentNull(image, nameof(image));
			ImageFormat format = image.RawFormat.Guid == ImageFormat.MemoryBmp.Guid ? ImageFormat.Png : image.RawFormat;
			using (var stream = new MemoryStream()) {
				image.Save(stream, format);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Returns the file extension of the format of <paramref name="image"/>, e.g. ".png".
		/// </summary>
		public static string GetImageFileExtension(this Image image) {
			ValidateUtilities.CheckArgumentNull(image, nameof(image));
			foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageDecoders()) {
				if (codec.FormatID == image.RawFormat.Guid) {
					string extension = codec.FilenameExtension.Split(';')[0];
					return extension.TrimStart('*').ToLowerInvariant();
				}
			}
			return ".png";
		}

		/// <summary>
		/// Makes an image of a value read from resources: an image, image bytes or the byte array
		/// form of <see cref="ImageResourceData"/>; null when <paramref name="resourceValue"/> is null.
		/// </summary>
		public static NorleliaImage GetImageFromResourceObject(object resourceValue, string resourceItemName) {
			switch (resourceValue) {
				case null:
					return null;
				case NorleliaImage image:
					return image;
				case Image image:
					return new NorleliaImage(image);
				case byte[] bytes:
					if (NorleliaImage.TryCreate(bytes, out NorleliaImage result)) {
						return result;
					}
					if (resourceItemName != null && resourceItemName.EndsWith(NorleliaImage.SvgFileExtension)) {
						return NorleliaImage.FromSvgBytes(bytes);
					}
					// The stream stays open: the image reads from it for as long as it lives.
					return new NorleliaImage(Image.FromStream(new MemoryStream(bytes)));
				default:
					throw new UnsupportedTypeException(resourceValue.GetType());
			}
		}

		#endregion

	}

	#endregion

}
