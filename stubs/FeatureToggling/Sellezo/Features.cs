// Stand-in for the vendor's feature-toggle library (assembly FeatureToggling): the state lookup of feature toggles,
// under the namespace that the contract part (005) imports.
namespace Sellezo.FeatureToggling
{
	/// <summary>
	/// Answers whether a feature is enabled: the default that its metadata class declares.
	/// </summary>
	public static class Features
	{
		/// <summary>
		/// Returns the state of the feature <typeparamref name="TFeature"/>.
		/// </summary>
		public static bool GetIsEnabled<TFeature>() where TFeature : FeatureMetadata, new() {
			return Creatio.FeatureToggling.Features.GetIsEnabled<TFeature>();
		}
	}
}
