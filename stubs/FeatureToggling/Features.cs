// Stand-in for the vendor's feature-toggle library (assembly FeatureToggling): the state lookup of feature toggles.
namespace Creatio.FeatureToggling
{
	using System;
	using System.Collections.Concurrent;

	/// <summary>
	/// Answers whether a feature is enabled: the default that its metadata class declares.
	/// </summary>
	public static class Features
	{
		private static readonly ConcurrentDictionary<Type, bool> _states = new ConcurrentDictionary<Type, bool>();

		/// <summary>
		/// Returns the state of the feature <typeparamref name="TFeature"/>.
		/// </summary>
		public static bool GetIsEnabled<TFeature>() where TFeature : FeatureMetadata, new() {
			return _states.GetOrAdd(typeof(TFeature), type => new TFeature().IsEnabled);
		}
	}
}
