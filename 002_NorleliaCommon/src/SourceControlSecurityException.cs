namespace Norlelia.Common
{
	using System;
	using System.Security;
	using System.Runtime.Serialization;

	#region Class: SourceControlSecurityException

	/// <summary>
	/// The exception that is thrown when the source control server refuses access to a target.
	/// </summary>
	[Serializable]
	public class SourceControlSecurityException : SecurityException
	{

		#region Constructors: Protected

		protected SourceControlSecurityException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The target (e.g. the repository URL) the access to was refused.
		/// </summary>
		public string TargetName { get; }

		#endregion

		#region Constructors: Public

		public SourceControlSecurityException(string message, string targetName, Exception innerException)
			: base(message, innerException) {
			TargetName = targetName;
		}

		#endregion

	}

	#endregion

}
