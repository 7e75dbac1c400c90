/*
 * Defines the configuration section that lists control types. Its single default-collection
 * property has an empty name, so the elements sit directly inside the section. Each element
 * exposes required id, name, caption, typeName, groupName, groupCaption and generatorTypeName
 * attributes. The manager reads this section from the application settings, and the item
 * collection turns each element into a manager item.
 */
namespace Norlelia.UI.WebControls {
	#region Using Directives

	using System;
	using System.Configuration;

	#endregion

	public class PageSchemaControlTypeConfigurationSection : ConfigurationSection {
		/// <summary>
		/// The empty name combined with IsDefaultCollection places the collection's elements
		/// directly under the section. IsRequired makes the collection mandatory.
		/// </summary>
		private static readonly ConfigurationProperty _pageSchemaControlTypesProperty = new ConfigurationProperty(string.Empty,
				typeof(PageSchemaControlTypeSectionCollection), null,
				ConfigurationPropertyOptions.IsDefaultCollection |
				ConfigurationPropertyOptions.IsRequired);

		/// <summary>
		/// Built once and shared by every section instance through the Properties override.
		/// </summary>
		private static readonly ConfigurationPropertyCollection _properties = InitializeProperties();
		protected override ConfigurationPropertyCollection Properties {
			get {
				return _properties;
			}
		}

		public PageSchemaControlTypeSectionCollection PageSchemaControlTypes {
			get {
				return (PageSchemaControlTypeSectionCollection)base[_pageSchemaControlTypesProperty];
			}
		}

		private static ConfigurationPropertyCollection InitializeProperties() {
			var properties = new ConfigurationPropertyCollection() {
				_pageSchemaControlTypesProperty
			};
			return properties;
		}
	}

	public class PageSchemaControlTypeConfigurationElement : ConfigurationElement {

		[ConfigurationProperty("id", IsRequired = true)]
		public Guid Id {
			get {
				return (Guid)base["id"];
			}
			set {
				base["id"] = value;
			}
		}

		[ConfigurationProperty("name", IsRequired = true)]
		public string Name {
			get {
				return (string)base["name"];
			}
			set {
				base["name"] = value;
			}
		}

		[ConfigurationProperty("caption", IsRequired = true)]
		public string Caption {
			get {
				return (string)base["caption"];
			}
			set {
				base["caption"] = value;
			}
		}

		[ConfigurationProperty("typeName", IsRequired = true)]
		public string TypeName {
			get {
				return (string)base["typeName"];
			}
			set {
				base["typeName"] = value;
			}
		}

		[ConfigurationProperty("groupName", IsRequired = true)]
		public string GroupName {
			get {
				return (string)base["groupName"];
			}
			set {
				base["groupName"] = value;
			}
		}

		[ConfigurationProperty("groupCaption", IsRequired = true)]
		public string GroupCaption {
			get {
				return (string)base["groupCaption"];
			}
			set {
				base["groupCaption"] = value;
			}
		}

		[ConfigurationProperty("generatorTypeName", IsRequired = true)]
		public string GeneratorTypeName {
			get {
				return (string)base["generatorTypeName"];
			}
			set {
				base["generatorTypeName"] = value;
			}
		}
	}

}
