/*
 * Reads a configuration section whose only property is an unnamed default collection of DB
 * specifications. The property and the property collection are static, built once, and returned by
 * Properties, so the configuration system uses them instead of attribute-declared properties.
 * DBSpecifications reads the parsed collection back through that same property object.
 */
namespace Norlelia.Core.DB
{
    #region Using Directives
    using System.Configuration;
    #endregion

    /// <summary>
    /// Defines the XML configuration section for DB specifications.
    /// </summary>
    public class DBSpecificationConfigurationSection : ConfigurationSection
    {

        #region Fields: Private
        /// <summary>
        /// The empty name with IsDefaultCollection lets collection items sit directly inside the
        /// section element, with no wrapper element.
        /// </summary>
        private static readonly ConfigurationProperty _dbSpecificationsProperty = new ConfigurationProperty(
            string.Empty,
            typeof(DBSpecificationSectionCollection), null,
            ConfigurationPropertyOptions.IsDefaultCollection | ConfigurationPropertyOptions.IsRequired);

        /// <summary>
        /// Static field initializers run in textual order, so _dbSpecificationsProperty is already
        /// set here. Moving this line above it would put null into the collection.
        /// </summary>
        private static readonly ConfigurationPropertyCollection _properties = InitializeProperties();
        #endregion

        #region Methods: Private
        private static ConfigurationPropertyCollection InitializeProperties() {
            return new ConfigurationPropertyCollection {
                _dbSpecificationsProperty
            };
        }
        #endregion

        #region Properties: Protected

        protected override ConfigurationPropertyCollection Properties {
            get {
                return _properties;
            }
        }
        #endregion

        #region Properties: Public

        public DBSpecificationSectionCollection DBSpecifications {
            get {
                // Looked up by the property object, not by name, because its name is empty.
                return (DBSpecificationSectionCollection) this[_dbSpecificationsProperty];
            }
        }
        #endregion
    }
}
