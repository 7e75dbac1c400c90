/*
 * Internal interface that returns a string descriptor for an image list item, given the schema
 * name and a culture.
 */
namespace Norlelia.Core
{
	using System.Globalization;

	internal interface IImageDecorator {

		#region Methods: Public

		string GetImageDescriptor(ImageListSchemaItem image, string schemaName, CultureInfo culture);

		#endregion

	}
}
