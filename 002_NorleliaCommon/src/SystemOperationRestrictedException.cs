namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: SystemOperationRestrictedException

	/// <summary>
	/// The exception that is thrown when a system operation is called on a connection whose system operations are restricted.
	/// </summary>
	[Serializable]
	public class SystemOperationRestrictedException : Exception
	{

		#region Constructors: Protected

		protected SystemOperationRestrictedException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public SystemOperationRestrictedException()
			: base("System operations are restricted for this connection.") {
		}

		#endregion

	}

	#endregion

}
