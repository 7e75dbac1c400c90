namespace Norlelia.Common
{
	using System.Configuration;
	using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// Класс, реализующий коллекцию культур ресурсов.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface",
		Justification = "Соответствует спецификации")]
	public class ResourceCulturesSectionCollection : ConfigurationElementCollection
	{

		#region Properties: Protected

		/// <summary>
		/// Gets the name used to identify this collection of elements
		/// in the configuration file when overridden in a derived class.
		/// </summary>
		/// <returns>
		/// The name of the XML node used in the config file.
		/// The name is 'culture'.
		/// </returns>
		protected override string ElementName {
			// Each entry in the cultures section is written as a culture element, so renaming this
			// string breaks existing configuration files.
			get { return "culture"; }
		}
		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets the type of the
		/// <see cref="T:System.Configuration.ConfigurationElementCollection"/>.
		/// </summary>
		/// <returns>
		/// The <see cref="T:System.Configuration.ConfigurationElementCollectionType"/> of
		/// this collection.
		/// </returns>
		public override ConfigurationElementCollectionType CollectionType {
			// BasicMap lets entries be added directly without add/remove/clear tags; elements are
			// keyed by name.
			get { return ConfigurationElementCollectionType.BasicMap; }
		}

		/// <summary>
		/// Gets the <see cref="ResourceCultureSectionElement"/> with the specified index.
		/// </summary>
		public ResourceCultureSectionElement this[int index] {
			// Returns null for an index past the end rather than throwing.
			get { return (ResourceCultureSectionElement)BaseGet(index); }
			// Replacing removes the old element first so the new one takes the same position.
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
		/// When overridden in a derived class,
		/// creates a new <see cref="ConfigurationElement"/>.
		/// </summary>
		/// <returns>A new <see cref="ConfigurationElement"/>.</returns>
		protected override ConfigurationElement CreateNewElement() {
			return new ResourceCultureSectionElement();
		}

		/// <summary>
		/// Gets the element key for a specified element
		/// when overridden in a derived class.
		/// </summary>
		/// <param name="element">The
		/// <see cref="ConfigurationElement"/> to return the key for.
		/// </param>
		/// <returns>
		/// An <see cref="Object"/> that acts as the key for the specified
		/// <see cref="ConfigurationElement"/>.
		/// </returns>
		protected override object GetElementKey(ConfigurationElement element) {
			// The culture name is the key, so two entries with the same name collide in the map.
			return ((ResourceCultureSectionElement)element).Name;
		}
		#endregion
	}
}
