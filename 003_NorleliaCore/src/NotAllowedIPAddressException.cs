namespace Norlelia.Core
{
	using System;
	using System.Runtime.Serialization;

	#region Class: NotAllowedIPAddressException

	/// <summary>
	/// Thrown when the user logs in from an IP address outside the ranges allowed for the user's roles.
	/// </summary>
	[Serializable]
	public class NotAllowedIPAddressException : Exception
	{
		#region Constructors: Protected

		protected NotAllowedIPAddressException(SerializationInfo info, StreamingContext context) : base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public NotAllowedIPAddressException() {
		}

		public NotAllowedIPAddressException(string message) : base(message) {
		}

		public NotAllowedIPAddressException(string message, Exception innerException) : base(message, innerException) {
		}

		#endregion
	}

	#endregion
}
