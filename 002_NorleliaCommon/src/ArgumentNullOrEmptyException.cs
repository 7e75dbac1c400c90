namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: ArgumentNullOrEmptyException

	/// <summary>
	/// The exception that is thrown when an argument is null or empty.
	/// </summary>
	[Serializable]
	public class ArgumentNullOrEmptyException : ArgumentException
	{

		#region Constructors: Protected

		protected ArgumentNullOrEmptyException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public ArgumentNullOrEmptyException() {
		}

		/// <summary>
		/// Initializes a new instance for the argument named <paramref name="paramName"/>.
		/// </summary>
		public ArgumentNullOrEmptyException(string paramName)
			: base("Value cannot be null or empty.", paramName) {
		}

		public ArgumentNullOrEmptyException(string paramName, Exception innerException)
			: base("Value cannot be null or empty.", paramName,
				innerException) {
		}

		#endregion

	}

	#endregion

}
