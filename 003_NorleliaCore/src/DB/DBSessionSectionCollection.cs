namespace Norlelia.Core.DB
{
	#region Using Directives
    using System.Diagnostics.CodeAnalysis;
	using System.Configuration;

	#endregion

	/// <summary>
	/// Defines a collection of DB session settings within the DB configuration section.
	/// </summary>
    [SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface", Justification = "Соответствует спецификации")]
	public class DBSessionSectionCollection : ConfigurationElementCollection
	{
        #region Properties: Protected

        /// <summary>
		/// Gets the name of the element.
		/// </summary>
		/// <value>The name of the element.</value>
		protected override string ElementName
		{
			// Entries inside dbSession must use the element name "item"; any other child name is
			// rejected when the file is read.
			get { return "item"; }
		}

        #endregion
        #region Properties: Public

        /// <summary>
        /// Gets or sets the <see cref="DBSessionConfigurationElement" /> with the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        public DBSessionConfigurationElement this[string name] {
			get {
				return (DBSessionConfigurationElement) this.BaseGet( name );
			}
			// Setting an existing name removes the old element first so that the key stays unique,
			// since BaseAdd on a BasicMap with a duplicate key would otherwise fail.
			set {
				ConfigurationElement element = BaseGet( name );
				if ( element != null ) {
					BaseRemove( element );
				}

				this.BaseAdd( value );
			}
        }

        /// <summary>
        /// When overridden in a derived class, gets a <see cref="T:System.Configuration.ConfigurationElementCollectionType" /> value that indicates the behavior of the element collection.
        /// </summary>
        /// <returns>One of the <see cref="T:System.Configuration.ConfigurationElementCollectionType" /> values.The default is <see cref="F:System.Configuration.ConfigurationElementCollectionType.BasicMap" />.</returns>
        public override ConfigurationElementCollectionType CollectionType
		{
			get {
				return ConfigurationElementCollectionType.BasicMap;
			}
		}

        /// <summary>
        /// Gets the <see cref="DBSessionConfigurationElement" /> at the specified index.
        /// </summary>
        public DBSessionConfigurationElement this[ int index ]
		{
			get {
				return (DBSessionConfigurationElement) BaseGet( index );
			}
			// Replaces the element in place: remove at the index, then insert at the same index,
			// so positions of the other items are kept.
			set {
				if ( BaseGet( index ) != null ) {
					BaseRemoveAt( index );
				}
				BaseAdd( index, value );
			}
        }
        #endregion

        #region Methods: Protected

        /// <summary>
        /// When overridden in a derived class, creates a new <see cref="T:System.Configuration.ConfigurationElement" />.
        /// </summary>
        /// <returns>
        /// A new <see cref="T:System.Configuration.ConfigurationElement" />.
        /// </returns>
        protected override ConfigurationElement CreateNewElement()
		{
            return new DBSessionConfigurationElement();
        }

        /// <summary>
        /// Gets the element key for a specified configuration element when overridden in a derived class.
        /// </summary>
        /// <param name="element">The <see cref="T:System.Configuration.ConfigurationElement" /> to return the key for.</param>
        /// <returns>
        /// An <see cref="T:System.Object" /> that acts as the key for the specified <see cref="T:System.Configuration.ConfigurationElement" />.
        /// </returns>
        protected override object GetElementKey( ConfigurationElement element )
		{
			// The key is the setting's "key" attribute, so two items with the same key clash
			// within one collection.
			return ( element as DBSessionConfigurationElement ).Key;
		}

        #endregion
    }
}
