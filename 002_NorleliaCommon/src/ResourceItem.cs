/*
 * Holds one resource and carries its metadata through two formats: a DataReader/DataWriter pair
 * and XML attributes. Both formats keep only the name, item type, string value and file path, so
 * Id, ImageValue and FileValue are not saved by either pair of methods.
 */
namespace Norlelia.Common
{
	using System;
	using System.Xml;

	#region Class: ResourceItem

	/// <summary>
	/// One resource: a string or an image with its name.
	/// </summary>
	public class ResourceItem : BaseResource
	{

		#region Properties: Public

		/// <summary>
		/// Identifier of the resource.
		/// </summary>
		public Guid Id { get; set; }

		/// <summary>
		/// String value of the resource.
		/// </summary>
		public string StringValue { get; set; }

		/// <summary>
		/// Image value of the resource.
		/// </summary>
		public NorleliaImage ImageValue { get; set; }

		/// <summary>
		/// Content of a resource that is kept as a file.
		/// </summary>
		public byte[] FileValue { get; set; }

		#endregion

		#region Methods: Public

		public override void ReadMetaData(DataReader reader) {
			// Starts at the reader's current name and moves on with Read until it gives a null or
			// empty name; names it does not know are passed over.
			for (string name = reader.CurrentName; name.IsNotNullOrEmpty(); name = reader.Read()) {
				switch (name) {
					case NameAttribute:
						Name = reader.GetStringValue();
						break;
					case TypeAttribute:
						ItemType = (ResourceItemType)reader.GetIntValue();
						break;
					case ValueAttribute:
						StringValue = reader.GetStringValue();
						break;
					case FilePathAttribute:
						FilePath = reader.GetStringValue();
						break;
				}
			}
		}

		public override void WriteMetaData(DataWriter writer) {
			writer.WriteValue(NameAttribute, Name, null);
			// The type is written as its number here, while WriteXml writes the enum name.
			writer.WriteValue(TypeAttribute, (int)ItemType, (int)ResourceItemType.None);
			writer.WriteValue(ValueAttribute, StringValue, null);
			writer.WriteValue(FilePathAttribute, FilePath, null);
		}

		public override void ReadXml(XmlReader reader) {
			Name = reader.GetAttribute(NameAttribute);
			string type = reader.GetAttribute(TypeAttribute);
			// A missing or empty attribute gives None; Enum.Parse takes a name such as "Image" or
			// a number string, and throws on an unknown name.
			ItemType = string.IsNullOrEmpty(type)
				? ResourceItemType.None
				: (ResourceItemType)Enum.Parse(typeof(ResourceItemType), type);
			FilePath = reader.GetAttribute(FilePathAttribute);
			StringValue = reader.GetAttribute(ValueAttribute);
			// Skip moves the reader past the whole element, children included.
			reader.Skip();
		}

		public override void WriteXml(XmlWriter writer) {
			writer.WriteAttributeString(NameAttribute, Name);
			// None, an empty FilePath and a null StringValue are left out, so ReadXml reads them
			// back as None, null and null.
			if (ItemType != ResourceItemType.None) {
				writer.WriteAttributeString(TypeAttribute, ItemType.ToString());
			}
			if (!string.IsNullOrEmpty(FilePath)) {
				writer.WriteAttributeString(FilePathAttribute, FilePath);
			}
			if (StringValue != null) {
				writer.WriteAttributeString(ValueAttribute, StringValue);
			}
		}

		#endregion

	}

	#endregion

}
