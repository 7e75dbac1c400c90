/*
 * Declares a serializable exception derived from System.ApplicationException that adds no fields
 * or logic, only passing a message and an optional inner exception to its base.
 */
namespace Norlelia.Core.Translation.Exception {

	#region Class: InvalidResourceKeyFormatException

	[System.Serializable]
	public class InvalidResourceKeyFormatException : System.ApplicationException
	{
		#region Constructors: Protected

		/// <summary>
		/// Used by formatter-based deserialization to rebuild the exception; the base class
		/// restores all state.
		/// </summary>
		protected InvalidResourceKeyFormatException(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context) : base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public InvalidResourceKeyFormatException() {
		}

		public InvalidResourceKeyFormatException(string message) : base(message) {
		}
		
		public InvalidResourceKeyFormatException(string message, System.Exception innerException)
			: base(message, innerException) {
		}
		
		#endregion
	}

	#endregion
}
