namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: NullOrEmptyException

	/// <summary>
	/// The exception that is thrown when a value, not an argument, is null or empty.
	/// </summary>
	[Serializable]
	public class NullOrEmptyException : Exception
	{

		#region Constructors: Protected

		protected NullOrEmptyException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public NullOrEmptyException()
			: base("Value cannot be null or empty.") {
		}

		public NullOrEmptyException(string message)
			: base(message) {
		}

		/// <summary>
		/// Initializes a new instance with the message <paramref name="message"/> formatted with the name of the
		/// object that is null or empty.
		/// </summary>
		public NullOrEmptyException(string message, string objectName)
			: base(string.Format(message, objectName)) {
		}

		#endregion

	}

	#endregion

}
