namespace Norlelia.Common {
	using System;

	#region Class: ValidateException

	/// <summary>
	/// Represents an exception that is thrown when validation fails.
	/// </summary>
	public class ValidateException : ApplicationException
	{
		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of <see cref="ValidateException"/> class with a specified error message.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		public ValidateException(string message)
			: this(message, null) {
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ValidateException"/> class with a specified 
		/// error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="innerException">The exception that is the cause of the current exception.</param>
		public ValidateException(string message, Exception innerException)
			: base(message, innerException) {
		}

		#endregion

	}

	#endregion

}
