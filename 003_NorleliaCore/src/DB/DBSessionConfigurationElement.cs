namespace Norlelia.Core.DB
{

    #region Using Directives

    using System.Configuration;
    
    #endregion
    /// <summary>
    /// Defines an individual DB session setting within the DB configuration section.
    /// </summary>
    public class DBSessionConfigurationElement : ConfigurationElement
    {
        #region Properties: Public

        /// <summary>
        /// Gets or sets the key of the setting.
        /// </summary>
        /// <value>The key of the setting.</value>
        [ConfigurationProperty("key", IsRequired = true)]
        public string Key
        {
            get { return (string)this["key"]; }
            set { this["key"] = value; }
        }

        /// <summary>
        /// Gets or sets the value of the setting.
        /// </summary>
        /// <value>The value of the setting.</value>
        [ConfigurationProperty("value", IsRequired = true)]
        public string Value
        {
            get { return (string) this["value"]; }
            set { this["value"] = value; }
        }

        #endregion
    }
}
