/*
 * Element collection for the provider section. Each child element is named manager, parsed into a
 * ManagerProviderConfigurationElement and keyed by its name. The BasicMap type means entries are
 * written as plain elements, with no add, remove or clear directives.
 */
using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Norlelia.Core
{
	#region Class ManagerProviderSectionCollection
	[SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface",
		Justification = "Соответствует спецификации")]
	public class ManagerProviderSectionCollection : ConfigurationElementCollection
	{
		#region Properties: Protected

		protected override string ElementName {
			get {
				return "manager";
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The getter returns null for a missing name. Setting by name first removes any element
		/// with that key, then adds value.
		/// </summary>
		public new ManagerProviderConfigurationElement this[string name] {
			get {
				return (ManagerProviderConfigurationElement)BaseGet(name);
			}
			set {
				ConfigurationElement item = BaseGet(name);
				if (item != null) {
					BaseRemove(item);
				}
				BaseAdd(value);
			}
		}

		#endregion

		#region Properties: Public, Overridden

		public override ConfigurationElementCollectionType CollectionType {
			get {
				return ConfigurationElementCollectionType.BasicMap;
			}
		}

		#endregion

		#region Indexers: Public

		/// <summary>
		/// The setter removes the element at index if there is one, then inserts value at that same
		/// position.
		/// </summary>
		public ManagerProviderConfigurationElement this[int index] {
			get {
				return (ManagerProviderConfigurationElement)BaseGet(index);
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

		protected override ConfigurationElement CreateNewElement() {
			return new ManagerProviderConfigurationElement();
		}

		/// <summary>
		/// The key is the Name attribute, so two entries with the same name share one key.
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element) {
			return (element as ManagerProviderConfigurationElement).Name;
		}

		#endregion
	}
	#endregion
}
