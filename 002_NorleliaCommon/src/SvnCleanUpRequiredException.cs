namespace Norlelia.Common {
	using System;
	using System.Runtime.Serialization;

	#region Class: SvnCleanUpRequiredException

	/// <summary>
	/// Represents an exception that can be thrown in <see cref="ISourceControlProvider"/>
	/// operations that require "CleanUp".
	/// </summary>
	public class SvnCleanUpRequiredException : SourceControlOperationException
	{
		#region Constructors: Protected

		/// <summary>
		/// Initializes a new instance of <see cref="SvnCleanUpRequiredException"/> class with serialized data.
		/// </summary>
		/// <param name="info">
		/// A <see cref="SerializationInfo"/> object that holds the serialized object data about the exception being thrown.
		/// </param>
		/// <param name="context">
		/// A <see cref="StreamingContext"/> object that contains contextual information about the source or destination.
		/// </param>
		protected SvnCleanUpRequiredException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of <see cref="SvnCleanUpRequiredException"/> class with a specified 
		/// error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="innerException">The exception that is the cause of the current exception.
		/// If the innerException parameter is not a null reference, the current exception is raised in a catch block
		/// that handles the inner exception.</param>
		public SvnCleanUpRequiredException(string message, Exception innerException)
			: base(message, innerException) {
		}

		#endregion

	}

	#endregion

}
