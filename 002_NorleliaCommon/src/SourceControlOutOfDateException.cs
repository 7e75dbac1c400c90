namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: SourceControlOutOfDateException

	/// <summary>
	/// The exception that is thrown when the working copy or the repository item is out of date and must be updated to the head revision first.
	/// </summary>
	[Serializable]
	public class SourceControlOutOfDateException : SourceControlOperationException
	{

		#region Constructors: Protected

		protected SourceControlOutOfDateException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public SourceControlOutOfDateException(string message)
			: base(message) {
		}

		public SourceControlOutOfDateException(string message, Exception innerException)
			: base(message, innerException) {
		}

		#endregion

	}

	#endregion

}
