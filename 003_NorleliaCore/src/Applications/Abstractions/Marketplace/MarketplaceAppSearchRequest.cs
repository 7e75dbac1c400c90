namespace Norlelia.Core.Applications.Abstractions.Marketplace
{
	#region Class: MarketplaceAppSearchRequest

	/// <summary>
	/// What an application is looked up by on the marketplace: its code or its archive name.
	/// </summary>
	public class MarketplaceAppSearchRequest
	{
		/// <summary>
		/// Application code.
		/// </summary>
		public string AppCode { get; set; }

		/// <summary>
		/// Name of the application's archive.
		/// </summary>
		public string AppFileName { get; set; }
	}

	#endregion
}
