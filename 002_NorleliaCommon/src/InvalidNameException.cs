namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: InvalidNameException

	/// <summary>
	/// The exception that is thrown when a name is not valid (e.g. not an identifier).
	/// </summary>
	[Serializable]
	public class InvalidNameException : Exception
	{

		#region Constructors: Protected

		protected InvalidNameException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public InvalidNameException(string message)
			: base(message) {
		}

		#endregion

	}

	#endregion

}
