namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.Collections.ObjectModel;

	#endregion

	#region Class: ParameterCollection

	/// <summary>
	/// Parameters of an ajax event; a parameter is found by its name.
	/// </summary>
	public class ParameterCollection : Collection<Parameter>
	{
		#region Properties: Public

		/// <summary>
		/// Returns the value of the parameter with the given name; null if there is none.
		/// Setting a value changes the parameter with that name or adds a new one.
		/// </summary>
		public string this[string name] {
			get {
				Parameter parameter = Find(name);
				return parameter == null ? null : parameter.Value;
			}
			set {
				Parameter parameter = Find(name);
				if (parameter == null) {
					Add(new Parameter(name, value));
				} else {
					parameter.Value = value;
				}
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the parameter with the given name; null if there is none.
		/// </summary>
		public Parameter Find(string name) {
			foreach (Parameter parameter in this) {
				if (string.Equals(parameter.Name, name, StringComparison.Ordinal)) {
					return parameter;
				}
			}
			return null;
		}

		/// <summary>
		/// Whether the collection holds a parameter with the name of <paramref name="item"/>.
		/// </summary>
		public new bool Contains(Parameter item) {
			return item != null && Find(item.Name) != null;
		}

		#endregion
	}

	#endregion
}
