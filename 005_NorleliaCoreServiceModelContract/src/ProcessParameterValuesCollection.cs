/*
 * Read-only map of process parameter names to values that Json.NET writes as a flat JSON object
 * through DictionaryAsObjectConverter; instances can only be built through Create.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System.Collections.Generic;
	using System.Linq;
	using Newtonsoft.Json;

	/// <summary>
	/// Represents a collection of process parameter values.
	/// </summary>
	[JsonConverter(typeof(DictionaryAsObjectConverter<string, object>))]
	public class ProcessParameterValuesCollection: ReadOnlyObjectDictionary<string, object>
	{
		#region Constructors: Private

		private ProcessParameterValuesCollection(IDictionary<string, object> values) : base(values){}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns null for null input; otherwise it copies the entries into a new Dictionary, so
		/// later changes to the source map are not seen.
		/// </summary>
		public static ProcessParameterValuesCollection Create(IReadOnlyDictionary<string, object> values)
		{
			if (values != null) {
				return new ProcessParameterValuesCollection(values.ToDictionary(k => k.Key, v => v.Value));
			} 
			return null;
		}

		#endregion

	}
	
}
