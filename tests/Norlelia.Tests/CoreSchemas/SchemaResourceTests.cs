namespace Norlelia.Tests.CoreSchemas
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Globalization;
	using System.IO;
	using Norlelia.Common;
	using Norlelia.Core;
	using Xunit;

	/// <summary>
	/// A schema's localizable string and image are saved to SysLocalizableValue (through the configuration resource
	/// writer of the program) and read back by <see cref="SchemaResourceManager"/>.
	/// </summary>
	[Collection(CoreSchemasApp.DatabaseCollection)]
	public class SchemaResourceTests
	{
		private static byte[] CreatePng() {
			using (var bitmap = new Bitmap(2, 2))
			using (var stream = new MemoryStream()) {
				bitmap.SetPixel(0, 0, Color.Red);
				bitmap.Save(stream, ImageFormat.Png);
				return stream.ToArray();
			}
		}

		[Fact]
		public void LocalizableStringAndImageAreSavedAndReadBack() {
			UserConnection userConnection = CoreSchemasApp.UserConnection;
			using (var data = new CoreSchemasApp("UsrCoreSchemasResources")) {
				CultureInfo culture = GeneralResourceStorage.DefCulture;
				var caption = new LocalizableString();
				caption.SetResourceInfo(data.SchemaName, "LocalizableStrings.Greeting.Value");
				caption.SetCultureValue(culture, "Hello");
				byte[] png = CreatePng();
				var image = new LocalizableImage();
				image.SetResourceInfo(data.SchemaName, "Images.Logo.Image");
				image.SetCultureValue(culture, NorleliaImage.FromStream(new MemoryStream(png)));
				var values = new LocalizableValueCollection { caption, image };

				CoreSchemasApp.CreateResourceDBWriter().WriteResources(values, culture, data.SchemaId, data.PackageId);
				var resourceManager = new SchemaResourceManager(userConnection, data.SchemaName);

				Assert.Equal("Hello", resourceManager.GetString("LocalizableStrings.Greeting.Value", culture));
				// The resource set keeps the image as its bytes; images are made from them as LocalizableImage does.
				NorleliaImage readImage = GraphicUtilities.GetImageFromResourceObject(
					resourceManager.GetObject("Images.Logo.Image", culture), "Images.Logo.Image");
				Assert.NotNull(readImage);
				Assert.Equal(png, readImage.ToByteArray());
			}
		}
	}
}
