/*
 * Converts between SysLocalizableValue entities and the XML form of a ResourcePackage for one
 * culture. Serialize flattens the values into items under the package's root group, choosing an
 * image or a string value by resource type, and writes tab-indented UTF-8 XML. Deserialize reads
 * the "Resources" element back into a package and rebuilds the entities, binding them to the user
 * connection given at construction. Items round-trip as Image or SvgImage by content type, and
 * every other item becomes a string.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using System.Linq;
	using System.Xml;
	using System.Xml.Serialization;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;

	internal class PackageResourceXmlSerializer : IPackageResourceSerializer
	{
		#region Fields: Private

		private readonly UserConnection _userConnection;

		#endregion

		#region Constructors: Public

		public PackageResourceXmlSerializer(UserConnection userConnection)
		{
			_userConnection = userConnection;
		}

		#endregion

		#region Methods: Private

		private ResourcePackage GetResourcePackage(IEnumerable<SysLocalizableValue> localizableValues, 
				string cultureName) {
			// Every entry becomes a direct child of the root group, which is marked as a group. No
			// nesting is produced.
			var resourcePackage = new ResourcePackage(cultureName);
			resourcePackage.RootGroup.ItemType = ResourceItemType.Group;
			localizableValues.ForEach(localizableValue => {
				// Each item gets a new Guid, so item ids are not kept from one serialization to
				// the next.
				var resourceItem = new ResourceItem {
					Id = Guid.NewGuid(),
					Name = localizableValue.Key,
					ParentGroup = resourcePackage.RootGroup
				};
				// Resource types other than these three cases get no value and keep the item's
				// default type, but they are still added to the group.
				switch (localizableValue.ResourceType) {
					case LocalizableResourceType.Image:
						resourceItem.ItemType = ResourceItemType.Local;
						resourceItem.ImageValue = 
							NorleliaImage.FromStream(localizableValue.ImageData);
						break;
					case LocalizableResourceType.SvgImage:
						resourceItem.ItemType = ResourceItemType.Local;
						resourceItem.ImageValue =
							NorleliaImage.FromStream(localizableValue.ImageData, ".svg");
						// The SVG content type is what lets deserialization map the item back to
						// SvgImage rather than Image.
						resourceItem.ContentType = NorleliaImageContentType.Svg;
						break;
					case LocalizableResourceType.String:
						resourceItem.StringValue = localizableValue.Value;
						break;
				}
				resourcePackage.RootGroup.Items.Add(resourceItem);
			});
			return resourcePackage;
		}

		private IEnumerable<SysLocalizableValue> GetLocalizableValues(ResourcePackage resourcePackage) {
			var localizableValues = new List<SysLocalizableValue>();
			resourcePackage.RootGroup.Items.ForEach(resourceItem => {
				var localizableValue = new SysLocalizableValue(_userConnection) {
					Key = resourceItem.Name
				};
				// ActualItemType decides the kind. Any item that is not Local, groups included, is
				// restored as a string.
				if (resourceItem.ActualItemType == ResourceItemType.Local) {
					localizableValue.ResourceType = resourceItem.ContentType == NorleliaImageContentType.Svg ?
						LocalizableResourceType.SvgImage : LocalizableResourceType.Image;
					// The image is stored as raw bytes in the ImageData column.
					localizableValue.SetBytesValue("ImageData", resourceItem.ImageValue.ToByteArray());
				}
				else {
					localizableValue.ResourceType = LocalizableResourceType.String;
					localizableValue.Value = resourceItem.StringValue;
				}
				localizableValues.Add(localizableValue);
			});
			return localizableValues;
		}

		public static byte[] StreamToByteArray(System.IO.Stream input)
		{
			// The input is copied in 16 KB chunks until Read returns 0. It is read from its
			// current position and is not rewound or closed.
			byte[] buffer = new byte[16384];
			using (MemoryStream ms = new MemoryStream()) {
				int read;
				while ((read = input.Read(buffer, 0, buffer.Length)) > 0) {
					ms.Write(buffer, 0, read);
				}
				return ms.ToArray();
			}
		}

		#endregion

		#region Methods: Public

		public void Serialize(Stream stream, IEnumerable<SysLocalizableValue> entityCollection,
				string cultureName) {
			var resourcePackage = GetResourcePackage(entityCollection, cultureName);
			var xmlWriter = new XmlResourceWriter(stream, Encoding.UTF8);
			var xmlSerializer = new XmlSerializer(typeof(ResourcePackage));
			// Output is indented with one tab per nesting level.
			xmlWriter.Formatting = Formatting.Indented;
			xmlWriter.IndentChar = '\t';
			xmlWriter.Indentation = 1;
			xmlSerializer.Serialize(xmlWriter, resourcePackage);
		}

		public IEnumerable<SysLocalizableValue> Deserialize(Stream resourceStream, string cultureName) {
			// The method takes ownership of the stream and disposes it on every path, including
			// the early empty return.
			using (resourceStream) {
				// An empty stream yields an empty sequence rather than a parse error.
				if (resourceStream.IsNullOrEmpty()) {
					return Enumerable.Empty<SysLocalizableValue>();
				}
				// The stream is rewound because a caller may hand it over positioned at its end
				// after writing.
				resourceStream.Position = 0;
				using (var xmlReader = new XmlResourceReader(resourceStream)) {
					// This moves the reader onto the "Resources" element that ReadXml expects to
					// start from.
					xmlReader.ReadToNextSibling("Resources");
					var resourcePackage = new ResourcePackage(cultureName);
					resourcePackage.ReadXml(xmlReader);
					return GetLocalizableValues(resourcePackage);
				}
			}
		}

		#endregion
	}
}
