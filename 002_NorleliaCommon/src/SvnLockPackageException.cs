namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: SvnLockPackageException

	/// <summary>
	/// The exception that is thrown when a package cannot be committed because the repository commit locker is held.
	/// </summary>
	[Serializable]
	public class SvnLockPackageException : SvnLockException
	{

		#region Constructors: Protected

		protected SvnLockPackageException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Constructors: Public

		public SvnLockPackageException(string message)
			: base(message) {
		}

		#endregion

	}

	#endregion

}
