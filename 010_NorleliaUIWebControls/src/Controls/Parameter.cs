namespace Norlelia.UI.WebControls.Controls
{
	#region Class: Parameter

	/// <summary>
	/// A named parameter that an ajax event sends from the client to the server. In the mode
	/// <see cref="ParameterMode.Raw"/> the value is a client expression, otherwise a text.
	/// </summary>
	public class Parameter
	{
		#region Constructors: Public

		public Parameter() : this(string.Empty, string.Empty) {
		}

		/// <param name="name">Name of the parameter.</param>
		/// <param name="value">Value of the parameter.</param>
		public Parameter(string name, string value) : this(name, value, ParameterMode.Value) {
		}

		/// <param name="name">Name of the parameter.</param>
		/// <param name="value">Value of the parameter.</param>
		/// <param name="mode">Whether the value is a text or a client expression.</param>
		public Parameter(string name, string value, ParameterMode mode) {
			Name = name;
			Value = value;
			Mode = mode;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Name of the parameter.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Value of the parameter.
		/// </summary>
		public string Value { get; set; }

		/// <summary>
		/// Whether the value is a text or a client expression.
		/// </summary>
		public ParameterMode Mode { get; set; }

		#endregion
	}

	#endregion
}
