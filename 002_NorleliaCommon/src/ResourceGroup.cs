/*
 * Models a tree of resource items and nested groups and reads and writes it in two forms: the
 * DataReader/DataWriter metadata form and XML. The owning package set on a group is handed on to
 * its nested group collection, whether that collection exists already or is created later. ReadXml
 * records each item's full name in the package's name set, which ReadMetaData does not do.
 */
namespace Norlelia.Common
{
	using System;
	using System.Collections.Generic;
	using System.Xml;

	#region Class: ResourceGroup

	/// <summary>
	/// A named group of resources and of nested groups.
	/// </summary>
	public class ResourceGroup : BaseResource
	{

		#region Fields: Private

		private List<ResourceItem> _items;
		private ResourceGroupCollection _groups;
		private ResourcePackage _package;

		#endregion

		#region Properties: Internal

		internal override ResourcePackage Package {
			get { return _package; }
			// Passes the package down only when the nested collection exists; Groups copies
			// Package when it creates the collection later.
			set {
				_package = value;
				if (_groups != null) {
					_groups.Package = value;
				}
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Resources of the group.
		/// </summary>
		public List<ResourceItem> Items => _items ?? (_items = new List<ResourceItem>());

		/// <summary>
		/// True when the group has resources.
		/// </summary>
		public bool HasItems => _items != null && _items.Count > 0;

		/// <summary>
		/// Nested groups.
		/// </summary>
		public ResourceGroupCollection Groups => _groups ?? (_groups = new ResourceGroupCollection {
			Package = Package,
			ParentGroup = this
		});

		#endregion

		#region Methods: Public

		public override void ReadMetaData(DataReader reader) {
			// Handles names from the current one until Read returns an empty name; unknown names
			// are ignored.
			for (string name = reader.CurrentName; name.IsNotNullOrEmpty(); name = reader.Read()) {
				switch (name) {
					case NameAttribute:
						Name = reader.GetStringValue();
						break;
					case TypeAttribute:
						ItemType = (ResourceItemType)reader.GetIntValue();
						break;
					case ItemsElement:
						while (reader.ReadNextCollectionItem()) {
							reader.ReadInto();
							var item = new ResourceItem { ParentGroup = this };
							item.ReadMetaData(reader);
							Items.Add(item);
							reader.ReadOut();
						}
						break;
					case GroupsElement:
						while (reader.ReadNextCollectionItem()) {
							reader.ReadInto();
							var group = new ResourceGroup();
							Groups.Add(group);
							group.ReadMetaData(reader);
							reader.ReadOut();
						}
						break;
				}
			}
		}

		public override void WriteMetaData(DataWriter writer) {
			writer.WriteValue(NameAttribute, Name, null);
			// The type goes out as its integer value, with None given as the default value.
			writer.WriteValue(TypeAttribute, (int)ItemType, (int)ResourceItemType.None);
			if (HasItems) {
				writer.WriteStartCollection(ItemsElement);
				foreach (ResourceItem item in Items) {
					writer.WriteStartObject();
					item.WriteMetaData(writer);
					writer.WriteFinishObject();
				}
				writer.WriteFinishCollection();
			}
			// Checks the field rather than Groups so that writing does not create an empty
			// collection.
			if (_groups != null && _groups.Count > 0) {
				writer.WriteStartCollection(GroupsElement);
				foreach (ResourceGroup group in _groups) {
					writer.WriteStartObject();
					group.WriteMetaData(writer);
					writer.WriteFinishObject();
				}
				writer.WriteFinishCollection();
			}
		}

		public override void ReadXml(XmlReader reader) {
			Name = reader.GetAttribute(NameAttribute);
			string type = reader.GetAttribute(TypeAttribute);
			// Enum.Parse takes the enum name as WriteXml writes it, and throws for a name it does
			// not know.
			ItemType = string.IsNullOrEmpty(type)
				? ResourceItemType.None
				: (ResourceItemType)Enum.Parse(typeof(ResourceItemType), type);
			FilePath = reader.GetAttribute(FilePathAttribute);
			// An empty element has no children or end tag, so one Read consumes it and
			// ReadStartElement and ReadEndElement are skipped.
			if (reader.IsEmptyElement) {
				reader.Read();
				return;
			}
			reader.ReadStartElement();
			// MoveToContent skips whitespace and comments; the loop stops at the group's end tag,
			// which ReadEndElement then consumes. Child elements may come in any order, and
			// unknown ones are skipped whole.
			while (reader.MoveToContent() == XmlNodeType.Element) {
				if (reader.LocalName == ItemElement) {
					var item = new ResourceItem { ParentGroup = this };
					item.ReadXml(reader);
					Items.Add(item);
					// The package may be null for a group that is not attached to one.
					Package?.ResourceItemNames.Add(item.ActualName);
				} else if (reader.LocalName == GroupAttribute) {
					var group = new ResourceGroup();
					Groups.Add(group);
					group.ReadXml(reader);
				} else {
					reader.Skip();
				}
			}
			reader.ReadEndElement();
		}

		public override void WriteXml(XmlWriter writer) {
			// Attributes go first, as XmlWriter needs them before any child element; the caller
			// writes the group's own element.
			if (!string.IsNullOrEmpty(Name)) {
				writer.WriteAttributeString(NameAttribute, Name);
			}
			if (ItemType != ResourceItemType.None) {
				writer.WriteAttributeString(TypeAttribute, ItemType.ToString());
			}
			if (!string.IsNullOrEmpty(FilePath)) {
				writer.WriteAttributeString(FilePathAttribute, FilePath);
			}
			if (_groups != null) {
				foreach (ResourceGroup group in _groups) {
					writer.WriteStartElement(GroupAttribute);
					group.WriteXml(writer);
					writer.WriteEndElement();
				}
			}
			if (HasItems) {
				foreach (ResourceItem item in Items) {
					writer.WriteStartElement(ItemElement);
					item.WriteXml(writer);
					writer.WriteEndElement();
				}
			}
		}

		#endregion

	}

	#endregion

}
