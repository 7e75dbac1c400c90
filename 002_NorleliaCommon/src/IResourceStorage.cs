namespace Norlelia.Common
{

	#region Interface: IResourceStorage

	/// <summary>
	/// Gives resource managers by name.
	/// </summary>
	public interface IResourceStorage
	{

		/// <summary>
		/// Returns the resource manager named <paramref name="managerName"/>.
		/// </summary>
		IResourceManager GetManager(string managerName);

		/// <summary>
		/// Forgets the resource manager named <paramref name="managerName"/>, so that the next
		/// <see cref="GetManager"/> reads its resources again.
		/// </summary>
		void Invalidate(string managerName);

	}

	#endregion

}
