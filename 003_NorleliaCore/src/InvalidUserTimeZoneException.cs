namespace Norlelia.Core
{
	using System;
	using System.Runtime.Serialization;

	#region Class: InvalidUserTimeZoneException

	/// <summary>
	/// Thrown when the time zone stored for the user is unknown to the host.
	/// </summary>
	[Serializable]
	public class InvalidUserTimeZoneException : Exception
	{
		#region Constructors: Protected

		protected InvalidUserTimeZoneException(SerializationInfo info, StreamingContext context) : base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public InvalidUserTimeZoneException() {
		}

		public InvalidUserTimeZoneException(string message) : base(message) {
		}

		public InvalidUserTimeZoneException(string message, Exception innerException) : base(message, innerException) {
		}

		#endregion
	}

	#endregion
}
