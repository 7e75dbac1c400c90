namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: ArgumentEmptyException

	/// <summary>
	/// The exception that is thrown when an argument is empty.
	/// </summary>
	[Serializable]
	public class ArgumentEmptyException : ArgumentException
	{

		#region Constructors: Protected

		protected ArgumentEmptyException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance for the argument named <paramref name="paramName"/>.
		/// </summary>
		public ArgumentEmptyException(string paramName)
			: base("Value cannot be empty.", paramName) {
		}

		#endregion

	}

	#endregion

}
