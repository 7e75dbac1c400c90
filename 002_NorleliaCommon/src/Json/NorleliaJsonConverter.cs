namespace Norlelia.Common.Json
{
	using System;
	using Newtonsoft.Json;

	#region Class: NorleliaJsonConverter

	/// <summary>
	/// Base of the converters that only write their values: reading is left to the converters that override
	/// <see cref="ReadJson"/>.
	/// </summary>
	public abstract class NorleliaJsonConverter : JsonConverter
	{

		#region Methods: Public

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
				JsonSerializer serializer) {
			throw new NotSupportedException(GetType().Name + " does not read JSON.");
		}

		#endregion

	}

	#endregion
}
