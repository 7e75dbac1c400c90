/*
 * Describes one select-query measurement as a monitoring metric, reporting duration, optimisation
 * status and error type as fields and the query source as a tag.
 */
namespace Norlelia.Nui.ServiceModel.Monitoring
{
	using System.Collections.Generic;
	using DataContract;
	using Norlelia.Monitoring;

	public class QueryMetric : IMetric
	{
		public QuerySource Source { get; set; }
		public long Duration { get; set; }
		public QueryOptimizationStatus OptimizationStatus { get; set; }
		public QueryErrorType ErrorType { get; set; }

		public string Name => "qualetor_select_query";

		/// <summary>
		/// Enum fields are sent as their integer values.
		/// </summary>
		public IDictionary<string, object> GetFieldValues() {
			return new Dictionary<string, object> {
				{ "duration", Duration },
				{ "optimization_status", (int)OptimizationStatus },
				{ "error", (int)ErrorType }
			};
		}

		/// <summary>
		/// The tag is the source enum name in lower case, for example a member named Api becomes
		/// "api".
		/// </summary>
		public IDictionary<string, object> GetTags() {
			return new Dictionary<string, object> {
				{ "source", Source.ToString().ToLowerInvariant() }
			};
		}
	}
}
