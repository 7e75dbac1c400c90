namespace Norlelia.Core.Applications.Abstractions.Marketplace
{
	using System.Collections.Generic;

	#region Interface: IInstalledMarketplaceAppsDuplicateResolver

	/// <summary>
	/// Resolves installed applications that stand twice for one marketplace application.
	/// </summary>
	public interface IInstalledMarketplaceAppsDuplicateResolver
	{
		/// <summary>
		/// Resolves the duplicates of the given pairs of marketplace id and application code.
		/// </summary>
		void ResolveAppsDuplicates(IEnumerable<(string MarketplaceAppId, string AppCode)> apps);
	}

	#endregion
}
