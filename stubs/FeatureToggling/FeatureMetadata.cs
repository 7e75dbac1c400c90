// Stand-in for the vendor's feature-toggle library (assembly FeatureToggling): the description of one feature toggle.
namespace Creatio.FeatureToggling
{
	/// <summary>
	/// Describes one feature toggle; a derived class sets its default state in its constructor.
	/// </summary>
	public abstract class FeatureMetadata
	{
		/// <summary>
		/// Default state of the feature.
		/// </summary>
		public bool IsEnabled { get; set; }

		/// <summary>
		/// Text that says what the feature does.
		/// </summary>
		public string Description { get; set; }
	}
}
