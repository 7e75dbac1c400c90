/*
 * Exposes a section group's "cultures" and "generalSettings" children as typed sections; the
 * cultures cast throws on a wrong type, while generalSettings yields null instead.
 */
namespace Norlelia.Common
{
	using System.Configuration;

	public class ResourceConfigurationSectionGroup : ConfigurationSectionGroup
	{
		[ConfigurationProperty("cultures", IsRequired = true)]
		public ResourceCulturesSection CulturesSection => (ResourceCulturesSection)Sections["cultures"];

		[ConfigurationProperty("generalSettings")]
		public ResourceGeneralSettingsSection GeneralSettingsSection =>
			Sections["generalSettings"] as ResourceGeneralSettingsSection;
	}
}
