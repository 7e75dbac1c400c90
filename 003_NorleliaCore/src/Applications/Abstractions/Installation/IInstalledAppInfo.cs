namespace Norlelia.Core.Applications.Abstractions.Installation
{
	using System;

	#region Interface: IInstalledAppInfo

	/// <summary>
	/// Information about an application that is installed from a package archive.
	/// </summary>
	public interface IInstalledAppInfo
	{
		/// <summary>
		/// Application name.
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// Application code.
		/// </summary>
		string Code { get; set; }

		/// <summary>
		/// Name of the package archive the application is installed from.
		/// </summary>
		string ZipPackageName { get; set; }

		/// <summary>
		/// Date of the last update.
		/// </summary>
		DateTime LastUpdate { get; set; }

		/// <summary>
		/// Id of the application on the marketplace; empty when installed from a file.
		/// </summary>
		string MarketplaceAppId { get; set; }

		/// <summary>
		/// Link to the application's marketplace page.
		/// </summary>
		string MarketplaceLink { get; set; }

		/// <summary>
		/// Whether the application needs a licence.
		/// </summary>
		bool IsLicenseRequired { get; set; }
	}

	#endregion
}
