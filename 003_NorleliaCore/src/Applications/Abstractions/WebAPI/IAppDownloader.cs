namespace Norlelia.Core.Applications.Abstractions.WebAPI
{
	using System;

	#region Interface: IAppDownloader

	/// <summary>
	/// Downloads an application archive into the package download folder.
	/// </summary>
	public interface IAppDownloader
	{
		/// <summary>
		/// Downloads the archive at <paramref name="uri"/>.
		/// </summary>
		void DownloadApp(Uri uri);
	}

	#endregion
}
