namespace Norlelia.UI.WebControls.Controls
{
	#region Class: ConfigValue

	/// <summary>
	/// A named value of a client configuration whose value is already script text.
	/// </summary>
	public class ConfigValue
	{
		#region Constructors: Public

		public ConfigValue(string name, string value) {
			Name = name;
			Value = value;
		}

		#endregion

		#region Properties: Public

		public string Name { get; protected set; }

		/// <summary>
		/// Gets the value as script text.
		/// </summary>
		public string Value { get; protected set; }

		#endregion
	}

	#endregion
}
