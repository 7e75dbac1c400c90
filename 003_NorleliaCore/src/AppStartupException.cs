namespace Norlelia.Core
{
	using System;
	using System.Runtime.Serialization;

	#region Class: AppStartupException

	/// <summary>
	/// Thrown when the application cannot start: its configuration or database does not fit the core.
	/// </summary>
	[Serializable]
	public class AppStartupException : Exception
	{
		#region Constructors: Protected

		protected AppStartupException(SerializationInfo info, StreamingContext context) : base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public AppStartupException() {
		}

		public AppStartupException(string message) : base(message) {
		}

		public AppStartupException(string message, Exception innerException) : base(message, innerException) {
		}

		#endregion
	}

	#endregion
}
