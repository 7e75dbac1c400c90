namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: SourceControlOperationIllegalUrlException

	/// <summary>
	/// The exception that is thrown when a source control URL is not valid for the operation.
	/// </summary>
	[Serializable]
	public class SourceControlOperationIllegalUrlException : SourceControlOperationException
	{

		#region Constructors: Protected

		protected SourceControlOperationIllegalUrlException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The URL the operation was given.
		/// </summary>
		public string SourceUrl { get; set; }

		#endregion

		#region Constructors: Public

		public SourceControlOperationIllegalUrlException(string message)
			: base(message) {
		}

		public SourceControlOperationIllegalUrlException(string message, Exception innerException)
			: base(message, innerException) {
		}

		public SourceControlOperationIllegalUrlException(string message, string sourceUrl)
			: base(message) {
			SourceUrl = sourceUrl;
		}

		#endregion

	}

	#endregion

}
