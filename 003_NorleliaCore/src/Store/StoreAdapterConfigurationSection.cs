namespace Norlelia.Core.Store
{
	using System;
	using System.ComponentModel;
	using System.Configuration;

	/// <summary>
	/// Section whose storeAdapter elements sit directly inside it, through a default collection
	/// with an empty property name.
	/// </summary>
	public class StoreAdaptersConfigurationSection : ConfigurationSection
	{
		#region Properties: Protected

		/// <summary>
		/// Gets the set of <see cref="T:System.Configuration.ConfigurationProperty"/> objects for the section.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Configuration.ConfigurationPropertyCollection"/>
		/// that contains the set of <see cref="T:System.Configuration.ConfigurationProperty"/> objects for the section.
		/// </returns>
		protected override ConfigurationPropertyCollection Properties {
			get {
				return _properties;
			}
		}

		#endregion

		#region Properties: Public

		public StoreAdaptersSectionCollection StoreAdapters {
			get {
				return (StoreAdaptersSectionCollection)this[_storeAdaptersProperty];
			}
		}

		#endregion

		#region Methods: Private

		private static ConfigurationPropertyCollection InitializeProperties() {
			return new ConfigurationPropertyCollection {
				_storeAdaptersProperty
			};
		}

		#endregion

		#region Fields: Private

		private static readonly ConfigurationProperty _storeAdaptersProperty = new ConfigurationProperty(string.Empty, typeof(StoreAdaptersSectionCollection), null, ConfigurationPropertyOptions.IsDefaultCollection | ConfigurationPropertyOptions.IsRequired);

		/// <summary>
		/// Must stay below _storeAdaptersProperty. Static initializers run in textual order, so
		/// swapping them would add null to the collection.
		/// </summary>
		private static readonly ConfigurationPropertyCollection _properties = InitializeProperties();

		#endregion
	}

	/// <summary>
	/// Keyed by levelName, one entry per level. BasicMap means plain storeAdapter elements with no
	/// add, remove or clear directives.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface", Justification = "Соответствует спецификации")]
	public class StoreAdaptersSectionCollection : ConfigurationElementCollection
	{
		#region Properties: Protected

		/// <summary>
		/// Gets the name used to identify this collection of elements in the configuration file when overridden in a derived class.
		/// </summary>
		/// <returns>
		/// The name of the collection; otherwise, an empty string. The default is an empty string.
		/// </returns>
		protected override string ElementName {
			get {
				return "storeAdapter";
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets the value indicating whether the element can be removed from the element.
		/// </summary>
		/// <returns>
		/// true if the element can be removed; otherwise, false. The default is true.
		/// </returns>
		public override ConfigurationElementCollectionType CollectionType {
			get {
				return ConfigurationElementCollectionType.BasicMap;
			}
		}

		public StoreAdaptersSectionElement this[string name] {
			get {
				return (StoreAdaptersSectionElement) BaseGet(name);
			} set {
				// The new element is keyed by its own LevelName, not by the name argument.
				var item = BaseGet(name);
				if (item != null) {
					BaseRemove(item);
				}
				BaseAdd(value);
			}
		}

		public StoreAdaptersSectionElement this[int index] {
			get {
				return (StoreAdaptersSectionElement) BaseGet(index);
			}
			set {
				if (BaseGet(index) != null) {
					BaseRemoveAt(index);
				}
				BaseAdd(index, value);
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// When overridden in a derived class, creates a new <see cref="T:System.Configuration.ConfigurationElement"/>.
		/// </summary>
		/// <returns>
		/// A new <see cref="T:System.Configuration.ConfigurationElement"/>.
		/// </returns>
		protected override ConfigurationElement CreateNewElement() {
			return new StoreAdaptersSectionElement();
		}

		/// <summary>
		/// When overridden in a derived class, gets the element key for a specified configuration element when overridden in a derived class.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Object"/> that acts as the key for the specified <see cref="T:System.Configuration.ConfigurationElement"/>.
		/// </returns>
		/// <param name="element">The <see cref="T:System.Configuration.ConfigurationElement"/> to return the key for.</param>
		protected override object GetElementKey(ConfigurationElement element) {
			// The level name is the key, so two adapters for one level share a key.
			return ((StoreAdaptersSectionElement)element).LevelName;
		}

		#endregion

	}

	/// <summary>
	/// One adapter entry: its type, the level it serves, its proxies and its parameters.
	/// </summary>
	public class StoreAdaptersSectionElement: ConfigurationElement
	{
		#region Properties: Public

		/// <summary>
		/// Converted from a type name by TypeNameConverter; the name must resolve to a loadable
		/// type.
		/// </summary>
		[ConfigurationProperty("type", IsRequired = true)]
		[TypeConverter(typeof(TypeNameConverter))]
		public Type AdapterType {
			get {
				return ((Type)(this["type"]));
			}
			set {
				this["type"] = value;
			}
		}

		[ConfigurationProperty("levelName", IsRequired = true)]
		public string LevelName {
			get {
				return ((string)(this["levelName"]));
			}
			set {
				this["levelName"] = value;
			}
		}

		/// <summary>
		/// When the element is absent, the configuration system supplies an empty collection.
		/// </summary>
		[ConfigurationProperty("proxies")]
		public ProxyElementCollection Proxies {
			get {
				return (ProxyElementCollection)(this["proxies"]);
			}
			set {
				this["proxies"] = value;
			}
		}

		[ConfigurationProperty("parameters")]
		public ParameterElementCollection Parameters {
			get {
				return (ParameterElementCollection)(this["parameters"]);
			}
			set {
				this["parameters"] = value;
			}
		}

		#endregion

	}

	/// <summary>
	/// One proxy entry for an adapter; keyed by name, so names must differ within one adapter.
	/// </summary>
	public class ProxyElement : ConfigurationElement
	{
		#region Properties: Public

		[ConfigurationProperty("name", IsRequired = true)]
		public string Name {
			get {
				return ((string)(this["name"]));
			}
			set {
				this["name"] = value;
			}
		}

		[ConfigurationProperty("type", IsRequired = true)]
		[TypeConverter(typeof(TypeNameConverter))]
		public Type Type {
			get {
				return ((Type)(this["type"]));
			}
			set {
				this["type"] = value;
			}
		}

		[ConfigurationProperty("parameters")]
		public ParameterElementCollection Parameters {
			get {
				return (ParameterElementCollection)(this["parameters"]);
			}
			set {
				this["parameters"] = value;
			}
		}

		#endregion

	}

	public class ProxyElementCollection: ConfigurationElementCollection
	{

		#region Properties: Public

		protected override string ElementName {
			get {
				return "proxy";
			}
		}

		public override ConfigurationElementCollectionType CollectionType {
			get {
				return ConfigurationElementCollectionType.BasicMap;
			}
		}

		/// <summary>
		///   Gets or sets the <see cref = "ProxyElement" /> with the specified index.
		/// </summary>
		public ProxyElement this[int index] {
			get {
				return (ProxyElement)BaseGet(index);
			}
			set {
				// The Count check keeps BaseGet within range, so an index equal to Count appends a
				// new element.
				if (Count > index && BaseGet(index) != null) {
					BaseRemoveAt(index);
				}
				BaseAdd(index, value);
			}
		}

		#endregion

		#region Methods: Protected

		protected override ConfigurationElement CreateNewElement() {
			return new ProxyElement();
		}

		protected override object GetElementKey(ConfigurationElement element) {
			return ((ProxyElement)element).Name;
		}

		#endregion

	}

	/// <summary>
	/// A required name and value pair passed to an adapter or proxy.
	/// </summary>
	public class ParameterElement : ConfigurationElement
	{
		#region Properties: Public

		[ConfigurationProperty("name", IsRequired = true)]
		public string Name {
			get {
				return ((string)(this["name"]));
			}
			set {
				this["name"] = value;
			}
		}

		[ConfigurationProperty("value", IsRequired = true)]
		public string Value {
			get {
				return ((string)(this["value"]));
			}
			set {
				this["value"] = value;
			}
		}

		#endregion
	}

	/// <summary>
	/// Entries are written as add elements keyed by name. As a BasicMap, the collection takes no
	/// remove or clear elements.
	/// </summary>
	public class ParameterElementCollection: ConfigurationElementCollection
	{

		#region Properties: Public

		protected override string ElementName {
			get {
				return "add";
			}
		}

		/// <summary>
		/// Gets the value indicating whether the element can be removed from the element.
		/// </summary>
		/// <returns>
		/// true if the element can be removed; otherwise, false. The default is true.
		/// </returns>
		public override ConfigurationElementCollectionType CollectionType {
			get {
				return ConfigurationElementCollectionType.BasicMap;
			}
		}

		/// <summary>
		///   Gets or sets the parameter <see cref = "ParameterElement" /> with the specified index.
		/// </summary>
		public ParameterElement this[int index] {
			get {
				return (ParameterElement)BaseGet(index);
			}
			set {
				// The Count check keeps BaseGet within range, so an index equal to Count appends a
				// new element.
				if (Count > index && BaseGet(index) != null) {
					BaseRemoveAt(index);
				}
				BaseAdd(index, value);
			}
		}

		#endregion

		#region Methods: Protected

		protected override ConfigurationElement CreateNewElement() {
			return new ParameterElement();
		}

		protected override object GetElementKey(ConfigurationElement element) {
			return ((ParameterElement)element).Name;
		}

		#endregion

	}

}
