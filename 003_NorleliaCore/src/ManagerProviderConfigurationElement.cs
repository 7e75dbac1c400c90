/*
 * Describes one manager entry of the provider section: its name, the scope that decides whether
 * Initialize lists it, and the type that GetManager instantiates. All three attributes are
 * required, and TypeNameConverter turns the text of the type attribute into a System.Type.
 */
using System.ComponentModel;
using System.Configuration;

namespace Norlelia.Core
{
	#region Class: ManagerProviderConfigurationElement

	public class ManagerProviderConfigurationElement : ConfigurationElement
	{

		/// <summary>
		///  Область использования менеджера.
		/// </summary>
		[ConfigurationProperty("scope", IsRequired = true)]
		public ManagerScope Scope {
			get {
				return (ManagerScope)this["scope"];
			}
			set {
				this["scope"] = value;
			}
		}

		[ConfigurationProperty("name", IsRequired = true)]
		public string Name {
			get {
				return (string)this["name"];
			}
			set {
				this["name"] = value;
			}
		}

		[ConfigurationProperty("type", IsRequired = true)]
		[TypeConverter(typeof(TypeNameConverter))]
		public System.Type ManagerType {
			get {
				return (System.Type)this["type"];
			}
			set {
				this["type"] = value;
			}
		}
	}
	#endregion
}
