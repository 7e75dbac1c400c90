/*
 * Feature toggle for thread-pool monitoring, off by default; its description limits it to .NET
 * Framework.
 */
using Creatio.FeatureToggling;

namespace Norlelia.Common.Diagnostics.Features
{
	internal class EnableThreadPoolMonitoring : FeatureMetadata {
		public EnableThreadPoolMonitoring() {
			IsEnabled = false;
			Description = "Note: Currently applies only to .NET Framework products. Enable Thread Pool monitoring";
		}
	}
}
