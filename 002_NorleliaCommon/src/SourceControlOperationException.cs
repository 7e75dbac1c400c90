namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: SourceControlOperationException

	/// <summary>
	/// The exception that is thrown when a source control operation fails.
	/// </summary>
	[Serializable]
	public class SourceControlOperationException : Exception
	{

		#region Properties: Public

		/// <summary>
		/// The first cause of the failure as the source control client reported it.
		/// </summary>
		public Exception RootCause { get; set; }

		/// <summary>
		/// The error code of the source control client (e.g. "SVN_ERR_RA_ILLEGAL_URL").
		/// </summary>
		public string SvnErrorCode { get; set; }

		#endregion

		#region Constructors: Protected

		protected SourceControlOperationException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public SourceControlOperationException() {
		}

		public SourceControlOperationException(string message)
			: base(message) {
		}

		/// <summary>
		/// The message is built from <paramref name="format"/> and <paramref name="args"/> by <see cref="string.Format(string, object[])"/>.
		/// </summary>
		public SourceControlOperationException(string format, params object[] args)
			: base(args == null || args.Length == 0 ? format : string.Format(format, args)) {
		}

		public SourceControlOperationException(string message, Exception innerException)
			: base(message, innerException) {
		}

		#endregion

	}

	#endregion

}
