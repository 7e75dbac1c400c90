namespace Norlelia.Core.Packages
{
	using System.ComponentModel;

	/// <summary>
	/// Parameters of the event {RemotePackageStore.BeforeItemDownload}.
	/// </summary>
	/// <seealso cref="Norlelia.Core.Packages.RemotePackageStore.BeforeItemDownload"/>
	internal class BeforeItemDownloadEventArgs: CancelEventArgs
	{
		#region Properties: Public

		/// <summary>
		/// The path of the downloaded subscription content element.
		/// </summary>
		public string SourceName { get; set; }

		#endregion
	}
}
