namespace Norlelia.Core.Applications.Abstractions.Marketplace
{
	using System.Threading.Tasks;
	using Norlelia.Core.Applications.Marketplace;

	#region Interface: IAppMarketplaceApiClient

	/// <summary>
	/// Client of the application marketplace.
	/// </summary>
	public interface IAppMarketplaceApiClient
	{
		/// <summary>
		/// Looks up the marketplace id of the application that <paramref name="request"/> describes.
		/// </summary>
		Task<MarketplaceAppIdSearchResult> TryGetMarketplaceAppId(MarketplaceAppSearchRequest request);
	}

	#endregion
}
