namespace Norlelia.Common
{
	using System;

	#region Class: CommandLineParameter

	/// <summary>
	/// A parameter of the command line. Parameters are equal when their names are equal, case ignored.
	/// </summary>
	public class CommandLineParameter
	{

		#region Properties: Public

		/// <summary>
		/// Name of the parameter.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Description of the parameter.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// True when the parameter must be given.
		/// </summary>
		public bool IsRequired { get; set; }

		/// <summary>
		/// True when the value must not be shown (e.g. a password).
		/// </summary>
		public bool IsSecured { get; set; }

		/// <summary>
		/// Value of the parameter.
		/// </summary>
		public string Value { get; set; }

		#endregion

		#region Methods: Public

		public override bool Equals(object obj) {
			return obj is CommandLineParameter parameter
				&& string.Equals(Name, parameter.Name, StringComparison.OrdinalIgnoreCase);
		}

		public override int GetHashCode() {
			return Name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Name);
		}

		public override string ToString() {
			return IsSecured ? Name + ":***" : Name + ":" + Value;
		}

		#endregion

	}

	#endregion

}
