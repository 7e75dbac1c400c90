namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System;
	using Newtonsoft.Json;

	#endregion

	#region Class: NorleliaJsonConverter

	/// <summary>
	/// Base of the JSON converters of the web controls. Most of them only write the client
	/// configuration; a converter that reads overrides <see cref="ReadJson"/>.
	/// </summary>
	public abstract class NorleliaJsonConverter : JsonConverter
	{
		#region Methods: Public

		/// <summary>
		/// Reading is not supported unless a derived converter overrides this method.
		/// </summary>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
				JsonSerializer serializer) {
			throw new NotSupportedException(string.Format("{0} does not read JSON.", GetType().Name));
		}

		#endregion
	}

	#endregion
}
