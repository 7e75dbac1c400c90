namespace Norlelia.UI.WebControls.Controls
{
	#region Class: ConfigItem

	/// <summary>
	/// An extra value of the client configuration of a control: a name and a value that is
	/// already written as script (a JSON literal or an expression).
	/// </summary>
	public class ConfigItem
	{
		#region Constructors: Public

		public ConfigItem(string name, string value) {
			Name = name;
			Value = value;
		}

		#endregion

		#region Properties: Public

		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the value as script text.
		/// </summary>
		public string Value { get; set; }

		#endregion
	}

	#endregion
}
