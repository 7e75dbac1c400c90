namespace Norlelia.Common.Git
{
	using System;

	/// <summary>
	/// Progress of the indexing of a packfile.
	/// </summary>
	public interface IGitTransferProgress
	{
		/// <summary>
		/// Count of objects indexed so far, at most TotalObjects.
		/// </summary>
		int IndexedObjects { get; }
		/// <summary>
		/// Grows as the packfile arrives; a long so large transfers do not overflow.
		/// </summary>
		long ReceivedBytes { get; }
		int ReceivedObjects { get; }
		int TotalObjects { get; }

		bool Equals(object obj);
		int GetHashCode();
		Type GetType();
		string ToString();
	}
}
