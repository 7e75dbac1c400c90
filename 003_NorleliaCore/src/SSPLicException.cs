/*
 * Four serializable exception types for license restrictions on a site or portal, layered under
 * LicException. SSPLicException is the shared base, and the schema-count and
 * administrated-schema-count types derive from it. Each type supplies the standard exception
 * constructors plus one that fills a format string with an object name.
 */
namespace Norlelia.Core
{
    #region Using Directives

    using System;
    using System.Globalization;
    using System.Runtime.Serialization;
    using Norlelia.Common;

    #endregion

    /// <summary>
    /// Represents errors relating to license restrictions on site or portal.
    /// </summary>
    [Serializable]
    public class SSPLicException : LicException
    {

        #region Constructors: Protected

        /// <summary>
        /// Deserialization constructor, needed for the [Serializable] contract so the exception
        /// survives crossing a serialization boundary.
        /// </summary>
        protected SSPLicException(SerializationInfo info, StreamingContext context) : base(info, context) {}

        #endregion

        #region Constructors: Public

        public SSPLicException() {}

        public SSPLicException(string message) : base(message) {}

        public SSPLicException(string message, Exception innerException) : base(message, innerException) {}

        /// <summary>
        /// The message is a composite format string whose {0} is replaced by objectName using the
        /// current culture. For example, "Limit for {0} exceeded" with "Contact" gives "Limit for
        /// Contact exceeded". A message without a placeholder passes through unchanged, and a
        /// malformed format string makes string.Format throw FormatException.
        /// </summary>
        public SSPLicException(string message, string objectName)
            : base(string.Format(CultureInfo.CurrentCulture, message, objectName)) {}

        #endregion
    }

    /// <summary>
    /// Represents errors relating to license restrictions on schema count exceedance on site or portal.
    /// </summary>
    [Serializable]
    public class SSPSchemaCountLicException : SSPLicException
    {

        #region Constructors: Protected

        protected SSPSchemaCountLicException(SerializationInfo info, StreamingContext context)
            : base(info, context) {}

        #endregion

        #region Constructors: Public

        public SSPSchemaCountLicException() {}

        public SSPSchemaCountLicException(string message) : base(message) {}

        public SSPSchemaCountLicException(string message, Exception innerException)
            : base(message, innerException) {}

        /// <summary>
        /// The name is formatted here and the result goes to the single-string base constructor, so
        /// the message is formatted only once.
        /// </summary>
        public SSPSchemaCountLicException(string message, string objectName)
            : base(string.Format(CultureInfo.CurrentCulture, message, objectName)) {}

        #endregion

    }

    /// <summary>
    /// Represents errors relating to license restrictions on administrated schema count exceedance
    /// on site or portal.
    /// </summary>
    [Serializable]
    public class SSPAdministratedSchemaCountLicException : SSPLicException
    {

        #region Constructors: Protected

        protected SSPAdministratedSchemaCountLicException(SerializationInfo info, StreamingContext context)
            : base(info, context) {}

        #endregion

        #region Constructors: Public

        public SSPAdministratedSchemaCountLicException() {}

        public SSPAdministratedSchemaCountLicException(string message) : base(message) {}

        public SSPAdministratedSchemaCountLicException(string message, Exception innerException)
            : base(message, innerException) {}

        /// <summary>
        /// Formats the same way as the schema-count variant, then passes the finished text to the
        /// single-string base constructor.
        /// </summary>
        public SSPAdministratedSchemaCountLicException(string message, string objectName)
            : base(string.Format(CultureInfo.CurrentCulture, message, objectName)) {}

        #endregion
    }

}
