/*
 * Configuration section whose only property is the manager collection. That property has an empty
 * name and the IsDefaultCollection option, so manager elements sit directly inside the section
 * with no wrapper element. The property is also marked IsRequired. The property set is built once
 * into a static field and returned through Properties.
 */
using System.Configuration;

namespace Norlelia.Core {
	#region Class: ManagerProviderConfigurationSection

	public class ManagerProviderConfigurationSection : ConfigurationSection
	{
		#region Field: Private

		private static readonly ConfigurationProperty _managerTypesProperty =
			new ConfigurationProperty(string.Empty, typeof(ManagerProviderSectionCollection), null,
				ConfigurationPropertyOptions.IsDefaultCollection | ConfigurationPropertyOptions.IsRequired);

		private static readonly ConfigurationPropertyCollection _properties = InitializeProperties();

		#endregion

		#region Properties: Protected

		protected override ConfigurationPropertyCollection Properties {
			get {
				return _properties;
			}
		}

		#endregion

		#region Properties: Public

		public ManagerProviderSectionCollection ManagerTypes {
			get {
				return (ManagerProviderSectionCollection)base[_managerTypesProperty];
			}
		}

		#endregion

		#region Methods: Private, static

		private static ConfigurationPropertyCollection InitializeProperties() {
			var propertyCollection = new ConfigurationPropertyCollection {
				_managerTypesProperty
			};
			return propertyCollection;
		}

		#endregion
	}
	#endregion
}
