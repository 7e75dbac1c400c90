/*
 * Rewrites a SQL Server connection string for a query kind by adding a suffix to its application
 * name, using one shared instance created on first request.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using Norlelia.Common;
using System.Data.SqlClient;

namespace Norlelia.Core.DB
{
	internal class MSSqlConnectionModifier : IConnectionModifier
	{
		#region Singleton

		private static volatile IConnectionModifier _instance;
		private static readonly object _syncRoot = new object();
		/// <summary>
		/// Filled by the private constructor: Default maps to an empty suffix, so only
		/// DynamicMethods changes the string.
		/// </summary>
		private static Dictionary<QueryKind, string> _connectionSuffixes;

		private MSSqlConnectionModifier()
		{
			_connectionSuffixes = new Dictionary<QueryKind, string> {
				{ QueryKind.Default, string.Empty},
				{ QueryKind.DynamicMethods, "_Limited" }
			};
		}

		public static IConnectionModifier GetModifier()
		{
			if (_instance == null) {
				lock (_syncRoot) {
					if (_instance == null) {
						_instance = new MSSqlConnectionModifier();
					}
				}
			}
			return _instance;
		}

		#endregion

		public string GetModifiedConnectionString(string sourceConnectionString, QueryKind kind)
		{
			try {
				string suffix;
				// For DynamicMethods and application name "App" the result carries "App_Limited";
				// unmapped kinds, empty suffixes and strings the builder rejects all return the
				// input unchanged.
				if (_connectionSuffixes.TryGetValue(kind, out suffix) && suffix != string.Empty) {
					var sqlBuilder = new SqlConnectionStringBuilder(sourceConnectionString);
					sqlBuilder.ApplicationName = sqlBuilder.ApplicationName + suffix;
					return sqlBuilder.ConnectionString;
				}
			} catch (Exception) {
				return sourceConnectionString;
			}
			return sourceConnectionString;
		}
	}
}
