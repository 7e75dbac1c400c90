namespace Norlelia.Core.Packages
{
	using System;

	/// <summary>
	/// Event parameters of the event {RemotePackageStore.ItemDownloaded}.
	///  </summary>
	/// <seealso cref="Norlelia.Core.Packages.RemotePackageStore.ItemDownloaded"/>
	internal class ItemDownloadedEventArgs : EventArgs
	{

		#region Properties: Public

		/// <summary>
		/// Downloaded content item path.
		/// </summary>
		public string DownloadedItemPath { get; set; }
		/// <summary>
		/// Downloaded package content item type.
		/// </summary>
		public PackageContentItemType ItemType { get; set; }

		#endregion
	}
}
