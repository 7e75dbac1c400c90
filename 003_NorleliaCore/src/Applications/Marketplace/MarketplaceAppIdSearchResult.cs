namespace Norlelia.Core.Applications.Marketplace
{
	#region Class: MarketplaceAppIdSearchResult

	/// <summary>
	/// Answer of the marketplace to a look-up of an application id.
	/// </summary>
	public class MarketplaceAppIdSearchResult
	{
		/// <summary>
		/// Whether the look-up itself succeeded.
		/// </summary>
		public bool Success { get; set; }

		/// <summary>
		/// Whether the application exists on the marketplace.
		/// </summary>
		public bool ExistsOnMarketplace { get; set; }

		/// <summary>
		/// Marketplace id of the application.
		/// </summary>
		public string MarketplaceAppId { get; set; }
	}

	#endregion
}
