namespace Norlelia.Common
{
	using System;
	using System.Runtime.Serialization;

	#region Class: SourceControlLockException

	/// <summary>
	/// The exception that is thrown when a source control item cannot be locked.
	/// </summary>
	[Serializable]
	public class SourceControlLockException : SourceControlOperationException
	{

		#region Constructors: Protected

		protected SourceControlLockException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The name of the item that could not be locked.
		/// </summary>
		public string ItemName { get; }

		/// <summary>
		/// The user that holds the lock; null when the item is not locked by another user.
		/// </summary>
		public string UserName { get; }

		#endregion

		#region Constructors: Public

		public SourceControlLockException(string message, string itemName)
			: base(message) {
			ItemName = itemName;
		}

		public SourceControlLockException(string message, string itemName, string userName)
			: base(message) {
			ItemName = itemName;
			UserName = userName;
		}

		#endregion

	}

	#endregion

}
