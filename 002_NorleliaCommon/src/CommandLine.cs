namespace Norlelia.Common
{
	using System;

	#region Class: CommandLine

	/// <summary>
	/// The parameters of a command line: "-name:value", "/name:value" or "-name=value"; a name alone
	/// ("-name") gives the value "true", a name with a sign ("-name+", "-name-") "true" or "false".
	/// </summary>
	public class CommandLine
	{

		#region Fields: Private

		private readonly CommandLineParameterCollection _parameters = new CommandLineParameterCollection();

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Reads the command line of the current process.
		/// </summary>
		public CommandLine() {
			string[] args = Environment.GetCommandLineArgs();
			Parse(args, 1);
		}

		/// <summary>
		/// Reads the command line arguments <paramref name="args"/> (without the program name).
		/// </summary>
		public CommandLine(string[] args) {
			ValidateUtilities.CheckArgumentNull(args, nameof(args));
			Parse(args, 0);
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The parameters.
		/// </summary>
		public CommandLineParameterCollection Parameters => _parameters;

		/// <summary>
		/// True when there are parameters.
		/// </summary>
		public bool HasParameters => _parameters.Count > 0;

		/// <summary>
		/// Returns the parameter <paramref name="name"/>.
		/// </summary>
		/// <exception cref="ItemNotFoundException">There is no such parameter.</exception>
		public CommandLineParameter this[string name] => _parameters.GetByName(name);

		#endregion

		#region Methods: Private

		private void Parse(string[] args, int startIndex) {
			for (int i = startIndex; i < args.Length; i++) {
				CommandLineParameter parameter = ParseArgument(args[i]);
				if (parameter == null) {
					continue;
				}
				CommandLineParameter existing = _parameters.FindByName(parameter.Name);
				if (existing != null) {
					existing.Value = parameter.Value;
				} else {
					_parameters.Add(parameter);
				}
			}
		}

		private static CommandLineParameter ParseArgument(string argument) {
			if (string.IsNullOrEmpty(argument) || (argument[0] != '-' && argument[0] != '/')) {
				return null;
			}
			string text = argument.TrimStart('-', '/');
			int separatorIndex = text.IndexOfAny(new[] { ':', '=' });
			string name;
			string value;
			if (separatorIndex >= 0) {
				name = text.Substring(0, separatorIndex);
				value = text.Substring(separatorIndex + 1);
			} else if (text.EndsWith("+") || text.EndsWith("-")) {
				name = text.Substring(0, text.Length - 1);
				value = text.EndsWith("+") ? bool.TrueString : bool.FalseString;
			} else {
				name = text;
				value = bool.TrueString;
			}
			if (name.Length == 0) {
				return null;
			}
			return new CommandLineParameter {
				Name = name,
				Value = value
			};
		}

		#endregion

	}

	#endregion

}
