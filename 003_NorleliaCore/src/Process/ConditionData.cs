namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Norlelia.Common;

	#region Class: ConditionData

	/// <summary>
	/// Start condition of a process listener in the older format: the identifiers of entity schema columns, each
	/// with the value it must have.
	/// </summary>
	public static class ConditionData
	{

		#region Methods: Public

		/// <summary>
		/// Reads the condition: a JSON object whose names are column identifiers and whose values are the expected
		/// values. Returns null for empty or unreadable text.
		/// </summary>
		/// <param name="conditionData">Condition text.</param>
		public static Dictionary<Guid, Guid> Deserialize(string conditionData) {
			if (StringUtilities.IsNullOrEmpty(conditionData)) {
				return null;
			}
			try {
				return JsonConvert.DeserializeObject<Dictionary<Guid, Guid>>(conditionData);
			} catch (JsonException) {
				return null;
			}
		}

		#endregion

	}

	#endregion
}
