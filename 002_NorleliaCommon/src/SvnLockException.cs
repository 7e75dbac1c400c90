namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: SvnLockException

	/// <summary>
	/// The exception that is thrown when a package element cannot be changed because it is locked in the repository.
	/// </summary>
	[Serializable]
	public class SvnLockException : Exception
	{

		#region Constructors: Protected

		protected SvnLockException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The name of the locked schema.
		/// </summary>
		public string SchemaName { get; set; }

		/// <summary>
		/// The user that holds the lock.
		/// </summary>
		public string UserName { get; set; }

		#endregion

		#region Constructors: Public

		public SvnLockException(string message)
			: base(message) {
		}

		#endregion

	}

	#endregion

}
