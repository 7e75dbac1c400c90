/*
 * Reads a configuration section whose sysSetting child elements sit directly inside it, each with
 * a key, value, value type and operation. The section exposes one unnamed default collection. That
 * collection keys elements by key joined with operation, so one key may appear once per operation.
 * Elements can be replaced by key or by index.
 */
namespace Norlelia.Core
{
	#region Imports

	using System.Configuration;
	using System.Diagnostics.CodeAnalysis;

	#endregion

	#region Class: SysSettingsConfigurationSection

	public class SysSettingsConfigurationSection : ConfigurationSection
	{
		#region Methods: Private

		/// <summary>
		/// An empty name with IsDefaultCollection lets sysSetting elements appear without a wrapper
		/// element, and IsRequired makes the collection mandatory.
		/// </summary>
		private static readonly ConfigurationProperty _sysSettingsProperty = new ConfigurationProperty(string.Empty,
			typeof(SysSettingsSectionCollection), null,
			ConfigurationPropertyOptions.IsDefaultCollection | ConfigurationPropertyOptions.IsRequired);

		/// <summary>
		/// Built once from the static property, so every instance reports the same property set
		/// through Properties.
		/// </summary>
		private static readonly ConfigurationPropertyCollection _properties = InitializeProperties();

		protected override ConfigurationPropertyCollection Properties {
			get {
				return _properties;
			}
		}

		#endregion

		#region Properties: Public

		public SysSettingsSectionCollection SysSettings {
			get {
				return (SysSettingsSectionCollection) base[_sysSettingsProperty];
			}
		}

		#endregion

		#region Methods: Private

		private static ConfigurationPropertyCollection InitializeProperties() {
			return new ConfigurationPropertyCollection {_sysSettingsProperty};
		}

		#endregion
	}

	#endregion

	[SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface",
		Justification = "Matches the specification")]
	public class SysSettingsSectionCollection : ConfigurationElementCollection
	{
		#region Properties: Private

		/// <summary>
		/// With the BasicMap collection type, this is the tag the collection reads as an element.
		/// </summary>
		protected override string ElementName {
			get {
				return "sysSetting";
			}
		}

		#endregion

		#region Indexer: Private

		public SysSettingConfigurationElement this[string name] {
			get {
				return (SysSettingConfigurationElement) BaseGet(name);
			}
			// Removes any element found under the name, then adds the value under the key computed
			// from its own Key and Operation, which need not equal the name passed in.
			set {
				ConfigurationElement parameter = BaseGet(name);
				if (parameter != null) {
					BaseRemove(parameter);
				}
				BaseAdd(value);
			}
		}

		#endregion

		#region Methods: Public

		public override ConfigurationElementCollectionType CollectionType {
			get {
				return ConfigurationElementCollectionType.BasicMap;
			}
		}

		public SysSettingConfigurationElement this[int index] {
			get {
				return (SysSettingConfigurationElement) BaseGet(index);
			}
			// Drops the element at that index, if present, before inserting the value at the same
			// position.
			set {
				if (BaseGet(index) != null) {
					BaseRemoveAt(index);
				}
				BaseAdd(index, value);
			}
		}

		protected override ConfigurationElement CreateNewElement() {
			return new SysSettingConfigurationElement();
		}

		/// <summary>
		/// For example, key Timeout with operation add gives the key Timeoutadd.
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element) {
			var sysSettingsConfigurationElement = element as SysSettingConfigurationElement;
			return sysSettingsConfigurationElement.Key + sysSettingsConfigurationElement.Operation;
		}

		/// <summary>
		/// Unlike the indexers, this removes nothing before adding.
		/// </summary>
		internal void Add(SysSettingConfigurationElement element)
		{
			BaseAdd(element);
		}

		#endregion
	}

	public class SysSettingConfigurationElement : ConfigurationElement
	{
		#region Properties: Public

		[ConfigurationProperty("key", IsRequired = true)]
		public string Key
		{
			get {
				return (string)this["key"];
			}
			set {
				this["key"] = value;
			}
		}

		[ConfigurationProperty("value", IsRequired = true)]
		public string Value
		{
			get {
				return (string) this["value"];
			}
			set {
				this["value"] = value;
			}
		}

		[ConfigurationProperty("valueType", IsRequired = true)]
		public string ValueType {
			get {
				return (string)this["valueType"];
			}
			set {
				this["valueType"] = value;
			}
		}

		[ConfigurationProperty("operation", IsRequired = true)]
		public string Operation {
			get {
				return (string)this["operation"];
			}
			set {
				this["operation"] = value;
			}
		}

		#endregion
	}
}
