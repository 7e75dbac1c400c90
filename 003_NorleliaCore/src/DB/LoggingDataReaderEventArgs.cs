namespace Norlelia.Core.DB
{
	using System;
	using System.Collections.Generic;
	using System.Data.Common;

	/// <summary>
	/// Provide information of execution of query over data provider.
	/// </summary>
	internal class LoggingDataReaderEventArgs : EventArgs
	{

		/// <summary>
		/// Create instance of <see cref="LoggingDataReaderEventArgs"/>.
		/// </summary>
		/// <param name="dbCommand">SQL Query for execution.</param>
		/// <param name="parameters">Query parameters.</param>
		/// <param name="rowsAffected">Count of affected rows.</param>
		/// <param name="stackTrace">Call stack during data provider execution.</param>
		public LoggingDataReaderEventArgs(DbCommand dbCommand, DbParameterCollection parameters,
				List<int> rowsAffected, string stackTrace) {
			// The arguments are stored as given, with no null check and no copy, so later changes
			// to the command, the parameters or the list show through these properties.
			DbCommand = dbCommand;
			Parameters = parameters;
			// One entry per affected-row count the caller recorded; it may be null or empty.
			RowsAffected = rowsAffected;
			StackTrace = stackTrace;
		}

		/// <summary>
		/// Create instance of <see cref="LoggingDataReaderEventArgs"/>.
		/// </summary>
		/// <param name="dbCommand">SQL Query for execution.</param>
		/// <param name="parameters">Query parameters.</param>
		/// <param name="rowsAffected">Count of affected rows.</param>
		/// <param name="stackTrace">Call stack during data provider execution.</param>
		/// <param name="message">Information message.</param>
		public LoggingDataReaderEventArgs(DbCommand dbCommand, DbParameterCollection parameters,
				List<int> rowsAffected, string stackTrace, string message)
			: this(dbCommand, parameters, rowsAffected, stackTrace) {
			// Message is set only by this constructor and stays null otherwise.
			Message = message;
		}

		/// <summary>
		/// Count of affected rows during query execution.
		/// </summary>
		public List<int> RowsAffected { get; private set; }

		/// <summary>
		/// SQL Query.
		/// </summary>
		public DbCommand DbCommand { get; private set; }

		/// <summary>
		/// Query parameters.
		/// </summary>
		public DbParameterCollection Parameters { get; private set; }

		/// <summary>
		/// Call stack during query execution.
		/// </summary>
		public string StackTrace { get; private set; }

		/// <summary>
		/// Information message.
		/// </summary>
		public string Message { get; private set; }
	}
}
