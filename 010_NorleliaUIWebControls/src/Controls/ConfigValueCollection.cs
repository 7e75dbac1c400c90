namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System.Collections.ObjectModel;
	using Norlelia.Common.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	#region Class: ConfigValueCollection

	/// <summary>
	/// Named values of a client configuration, written as one script object.
	/// </summary>
	public class ConfigValueCollection : Collection<ConfigValue>
	{
		#region Methods: Public

		/// <summary>
		/// Returns the values as a script object: each value as it is, under its name.
		/// </summary>
		public string ToJson() {
			return Json.Serialize(this, new ConfigValueCollectionJsonConverter());
		}

		#endregion
	}

	#endregion
}
