/*
 * Defines a configuration section whose single property is an unnamed, required default
 * collection, so culture elements sit directly inside the section element; Cultures reads them
 * back through that property.
 */
namespace Norlelia.Common
{
	using System.Configuration;

	public class ResourceCulturesSection : ConfigurationSection
	{

		#region Fields: Private

		private static readonly ConfigurationProperty _resourceCulturesProperty =
			new ConfigurationProperty(string.Empty, typeof(ResourceCulturesSectionCollection), null,
				ConfigurationPropertyOptions.IsDefaultCollection | ConfigurationPropertyOptions.IsRequired);

		/// <summary>
		/// Must stay below _resourceCulturesProperty, because static initializers run in textual
		/// order and Add would otherwise receive null.
		/// </summary>
		private static readonly ConfigurationPropertyCollection _properties = InitializeProperties();

		#endregion

		#region Methods: Private

		private static ConfigurationPropertyCollection InitializeProperties()
		{
			var result = new ConfigurationPropertyCollection();
			result.Add(_resourceCulturesProperty);
			return result;
		}

		#endregion

		#region Properties: Protected

		protected override ConfigurationPropertyCollection Properties => _properties;

		#endregion

		#region Properties: Public

		public ResourceCulturesSectionCollection Cultures {
			get { return (ResourceCulturesSectionCollection)base[_resourceCulturesProperty]; }
		}

		#endregion
	}
}
