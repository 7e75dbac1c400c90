namespace Norlelia.Core
{
	using System;
	using System.Runtime.Serialization;

	#region Class: PasswordExpiredException

	/// <summary>
	/// Thrown when the password of the user has expired or must be changed before the user works on.
	/// </summary>
	[Serializable]
	public class PasswordExpiredException : Exception
	{
		#region Constructors: Protected

		protected PasswordExpiredException(SerializationInfo info, StreamingContext context) : base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public PasswordExpiredException() {
		}

		public PasswordExpiredException(string message) : base(message) {
		}

		public PasswordExpiredException(string message, Exception innerException) : base(message, innerException) {
		}

		#endregion
	}

	#endregion
}
