namespace Norlelia.Core
{
	using System;
	using System.Runtime.Serialization;

	#region Class: LicException

	/// <summary>
	/// Thrown when an operation is refused because no valid licence covers it.
	/// </summary>
	[Serializable]
	public class LicException : Exception
	{
		#region Constructors: Protected

		protected LicException(SerializationInfo info, StreamingContext context) : base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public LicException() {
		}

		public LicException(string message) : base(message) {
		}

		public LicException(string message, Exception innerException) : base(message, innerException) {
		}

		#endregion
	}

	#endregion
}
