/*
 * Reads repeated dbSpecification configuration entries, each with a required name and value, into
 * a collection keyed by name. The collection is a BasicMap, so entries sit directly inside the
 * section under the ElementName tag, with no add, remove or clear tags. The configuration base
 * class calls CreateNewElement and GetElementKey while it parses the file.
 */
namespace Norlelia.Core.DB {
	using System.Configuration;
	using System.Diagnostics.CodeAnalysis;

	[SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface", Justification = "Соответствует спецификации")]
	public class DBSpecificationSectionCollection : ConfigurationElementCollection {
		protected override string ElementName {
			get {
				return "dbSpecification";
			}
		}

		public DBSpecificationConfigurationElement this[string name] {
			get {
				return (DBSpecificationConfigurationElement)BaseGet(name);
			}
			// Removes any entry with this key before adding, so the entry is replaced; the stored
			// key comes from value.Name, not from the name argument.
			set {
				ConfigurationElement element = BaseGet(name);
				if (element != null) {
					BaseRemove(element);
				}
				BaseAdd(value);
			}
		}

		public override ConfigurationElementCollectionType CollectionType {
			get {
				return ConfigurationElementCollectionType.BasicMap;
			}
		}

		public DBSpecificationConfigurationElement this[int index] {
			get {
				return (DBSpecificationConfigurationElement)BaseGet(index);
			}
			// The new element is inserted at the same position as the element it replaces.
			set {
				if (BaseGet(index) != null) {
					BaseRemoveAt(index);
				}
				BaseAdd(index, value);
			}
		}

		protected override ConfigurationElement CreateNewElement() {
			return new DBSpecificationConfigurationElement();
		}

		protected override object GetElementKey(ConfigurationElement element) {
			return (element as DBSpecificationConfigurationElement).Name;
		}
	}

	public class DBSpecificationConfigurationElement : ConfigurationElement {
		[ConfigurationProperty("name", IsRequired = true)]
		public string Name {
			get {
				return (string)this["name"];
			}
			set {
				this["name"] = value;
			}
		}

		[ConfigurationProperty("value", IsRequired = true)]
		public string Value {
			get {
				return (string)this["value"];
			}
			set {
				this["value"] = value;
			}
		}
	}

}
