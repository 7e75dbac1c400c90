/*
 * XML-serializable descriptor tree: a Types root holds Type elements, and each Type has Fields and
 * TypeCollections. XmlSerializer attributes map it; the root list is also a data member.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Runtime.Serialization;
	using System.Xml.Serialization;

	[XmlRoot("Types")]
	[DataContract]
	public class MetaDescriptorTypes
	{
		/// <summary>
		/// XmlElement writes each item as a direct Type child of the root, with no wrapping list
		/// element.
		/// </summary>
		[DataMember]
		[XmlElement("Type")]
		public List<MetaDescriptorType> Types { get; set; }
	}

	[XmlRoot("Type")]
	public class MetaDescriptorType
	{
		public string Name { get; set; }

		public string Label { get; set; }

		public string LabelPlural { get; set; }

		public string PrimaryColumnName { get; set; }

		/// <summary>
		/// Written as a Fields element that wraps one Field element per item.
		/// </summary>
		[XmlArray("Fields")]
		[XmlArrayItem("Field", typeof(MetaDescriptorField))] 
		public Collection<MetaDescriptorField> Fields { get; set; }

		/// <summary>
		/// Written as a TypeCollections element that wraps one TypeCollection element per item.
		/// </summary>
		[XmlArray("TypeCollections")]
		[XmlArrayItem("TypeCollection", typeof(MetaDescriptorTypeCollection))]
		public Collection<MetaDescriptorTypeCollection> TypeCollections { get; set; }
	}

	[XmlRoot("TypeCollection")]
	public class MetaDescriptorTypeCollection
	{
		public string Name { get; set; }
		public string Field { get; set; }
	}

	[XmlRoot("Field")]
	public class MetaDescriptorField
	{
		public string Name { get; set; }

		public string Label { get; set; }

		public int Type { get; set; }

		public int ExtType { get; set; }

		public bool Filterable { get; set; }

		public bool Polymorphic { get; set; }

		/// <summary>
		/// The items are declared as object but mapped to RelateTo elements of type string inside a
		/// RelatesTo wrapper.
		/// </summary>
		[XmlArray("RelatesTo")]
		[XmlArrayItem("RelateTo", Type = typeof(string))]
		public Collection<object> RelatesTo { get; set; }
	}

}
