namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: SvnHookException

	/// <summary>
	/// The exception that is thrown when a repository hook rejects a source control operation.
	/// </summary>
	[Serializable]
	public class SvnHookException : SourceControlOperationException
	{

		#region Constructors: Protected

		protected SvnHookException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public SvnHookException(string message, Exception innerException)
			: base(message, innerException) {
		}

		/// <summary>
		/// The message is the message of <paramref name="innerException"/>.
		/// </summary>
		public SvnHookException(Exception innerException)
			: base(innerException?.Message, innerException) {
		}

		#endregion

	}

	#endregion

}
