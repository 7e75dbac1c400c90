namespace Norlelia.Core.Packages
{
	using System;

	/// <summary>
	/// The description of the error in the operation of the source control lock.
	/// </summary>
	public class SourceControlLockErrorEventArgs : EventArgs
	{
		/// <summary>
		/// LockedByName is optional and stays null when the lock owner is not known.
		/// </summary>
		public SourceControlLockErrorEventArgs(string itemName, string errorMessage, string lockedByName = null) {
			ItemName = itemName;
			ErrorMessage = errorMessage;
			LockedByName = lockedByName;
		}

		/// <summary>
		/// Name locked item.
		/// </summary>
		public string ItemName { get; private set; }

		/// <summary>
		/// It is a string representation of the name of the user who locked the item. 
		/// </summary>
		public string LockedByName { get; private set; }

		/// <summary>
		/// Text error description.
		/// </summary>
		public string ErrorMessage { get; private set; }
	}
}
