namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: InvalidObjectStateException

	/// <summary>
	/// The exception that is thrown when an object is not in a state that allows the operation.
	/// </summary>
	[Serializable]
	public class InvalidObjectStateException : Exception
	{

		#region Constructors: Protected

		protected InvalidObjectStateException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public InvalidObjectStateException() {
		}

		public InvalidObjectStateException(string message)
			: base(message) {
		}

		/// <summary>
		/// The message is built from <paramref name="format"/> and <paramref name="args"/> by <see cref="string.Format(string, object[])"/>.
		/// </summary>
		public InvalidObjectStateException(string format, params object[] args)
			: base(args == null || args.Length == 0 ? format : string.Format(format, args)) {
		}

		public InvalidObjectStateException(string message, Exception innerException)
			: base(message, innerException) {
		}

		#endregion

	}

	#endregion

}
