namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: SourceControlServerIsBusyException

	/// <summary>
	/// The exception that is thrown when the source control server is busy with another commit.
	/// </summary>
	[Serializable]
	public class SourceControlServerIsBusyException : SourceControlOperationException
	{

		#region Constructors: Protected

		protected SourceControlServerIsBusyException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public SourceControlServerIsBusyException(string message)
			: base(message) {
		}

		#endregion

	}

	#endregion

}
