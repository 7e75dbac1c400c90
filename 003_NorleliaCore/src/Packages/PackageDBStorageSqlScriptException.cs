namespace Norlelia.Core.Packages
{
	using System;
	using System.Runtime.Serialization;

	#region Class: PackageDBStorageSqlScriptException

	/// <summary>
	/// Thrown when an SQL script of a package fails while the package is saved into the database.
	/// </summary>
	[Serializable]
	public class PackageDBStorageSqlScriptException : Exception
	{

		#region Constructors: Public

		public PackageDBStorageSqlScriptException() {
		}

		public PackageDBStorageSqlScriptException(string message) : base(message) {
		}

		public PackageDBStorageSqlScriptException(string message, Exception innerException) : base(message, innerException) {
		}

		public PackageDBStorageSqlScriptException(string sqlScriptName, string message, Exception innerException)
				: base(message, innerException) {
			SqlScriptName = sqlScriptName;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Name of the SQL script that failed.
		/// </summary>
		public string SqlScriptName { get; private set; }

		#endregion

		#region Constructors: Protected

		protected PackageDBStorageSqlScriptException(SerializationInfo info, StreamingContext context) : base(info, context) {
		}

		#endregion

	}

	#endregion
}
