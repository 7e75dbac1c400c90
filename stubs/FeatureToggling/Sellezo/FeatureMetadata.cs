// Stand-in for the vendor's feature-toggle library (assembly FeatureToggling): the description of one feature toggle,
// under the namespace that the contract part (005) imports.
namespace Sellezo.FeatureToggling
{
	/// <summary>
	/// Describes one feature toggle; a derived class sets its default state in its constructor.
	/// </summary>
	public abstract class FeatureMetadata : Creatio.FeatureToggling.FeatureMetadata
	{
	}
}
