namespace Norlelia.Core.Packages
{
    #region Imports

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Norlelia.Common;

    #endregion

    /// <summary>
    /// Data manipulation with <see cref="SqlScriptDescriptor"/> objects.
    /// </summary>
    public static class SqlScriptUtilities
    {
        #region Methods: Public

        /// <summary>
        /// Returns SQL script descriptor with the specified <see cref="uid"/> from the specified <see cref="packages"/>
        /// list.
        /// </summary>
        /// <param name="packages">List of packages.</param>
        /// <param name="uid">SQL script descriptor unique identifier.</param>
        /// <returns>SQL script descriptor.</returns>
        public static SqlScriptDescriptor FindSqlScriptByUId(IEnumerable<Package> packages, Guid uid)
        {
            // Packages are searched in enumeration order, so when two packages hold a script with
            // the same UId the first one wins.
            foreach (Package package in packages) {
                SqlScriptDescriptor sqlScript = package.FindSqlScriptByUId(uid);
                if (sqlScript != null) {
                    return sqlScript;
                }
            }
            // Null means no package holds a script with this UId; an empty list also yields null.
            return null;
        }

        /// <summary>
        /// Returns SQL script descriptor with the specified <see cref="sqlScriptName"/> name from the specified <see cref="packages"/>
        /// list.
        /// </summary>
        /// <param name="packages">List of packages.</param>
        /// <param name="sqlScriptName">SQL script descriptor name.</param>
        /// <returns>SQL script descriptor.</returns>
        public static SqlScriptDescriptor FindSqlScriptByName(IEnumerable<Package> packages, string sqlScriptName)
        {
            // As with the UId search, the first package that matches the name wins, so package
            // order decides between duplicates.
            foreach (Package package in packages) {
                SqlScriptDescriptor sqlScript = package.FindSqlScriptByName(sqlScriptName);
                if (sqlScript != null) {
                    return sqlScript;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a collection of SQL script descriptors <paramref name="source"/> arranged in order for installation.
        /// </summary>
        /// <param name="source">Script descriptors.</param>
        /// <returns>Collection of SQL script descriptors arranged in order for installation.</returns>
        public static IEnumerable<SqlScriptDescriptor> OrderForInstall(this IList<SqlScriptDescriptor> source)
        {
            try {
                // The topological order is reversed so that scripts depended upon come before the
                // scripts that need them.
                return source.OrderByTopology().Reverse();
            }
            catch (TopologicalSorterLoopsException<SqlScriptDescriptor> ex) {
                // A dependency cycle has no valid install order; the loop found is passed on in a
                // script-specific exception.
                throw new SqlScriptLoopsException(ex.Loop);
            }
        }

        #endregion
    }
}
