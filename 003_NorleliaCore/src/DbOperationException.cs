namespace Norlelia.Core
{
	using System;

	#region Class: DbOperationException

	/// <summary>
	/// Thrown when an SQL command fails in the database; keeps the text of the command.
	/// </summary>
	[Serializable]
	public class DbOperationException : Exception
	{

		#region Constructors: Public

		public DbOperationException(string message, string sqlText, Exception innerException)
				: base(message, innerException) {
			SqlText = sqlText;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Text of the SQL command that failed.
		/// </summary>
		public string SqlText { get; private set; }

		#endregion

	}

	#endregion
}
