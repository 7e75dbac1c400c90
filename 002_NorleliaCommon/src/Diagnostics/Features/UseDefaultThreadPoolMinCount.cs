/*
 * Toggle that is on by default. Using the formula in its description, 4 CPUs give MinWorker 20 +
 * 4×10 = 60 and MinIOCP 4×2 = 8.
 */
using Creatio.FeatureToggling;

namespace Norlelia.Common.Diagnostics.Features
{
	internal class UseDefaultThreadPoolMinCount : FeatureMetadata
	{
		public UseDefaultThreadPoolMinCount()
		{
			IsEnabled = true;
			Description = "Indicates whether to use default minimum thread-pool sizes (MinWorker = 20 + CPU×10, MinIOCP = CPU×2); if disabled, the minimum thread count is set to the maximum value derived from all other configurations.";
		}
	}
}
