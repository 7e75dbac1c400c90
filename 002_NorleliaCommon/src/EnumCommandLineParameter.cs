/*
 * Builds the parameter's description once, at construction, from the enum's localized caption,
 * looked up in a resource named after the enum's assembly under "<enum name>.Caption", followed by
 * a localized message listing every name of TValues.
 */
using System;

namespace Norlelia.Common {

	#region Class: EnumCommandLineParameter

	/// <summary>
	/// Параметр, возможные значения которого - перечислимые константы
	/// </summary>
	/// <typeparam name="TValues">Перечислимая константа, определяющая возможные значения параметра</typeparam>
	public class EnumCommandLineParameter<TValues>: CommandLineParameter {

		#region Constructors: Public

		public EnumCommandLineParameter() {
			Type valuesType = typeof(TValues);
			string[] possibleValues = Enum.GetNames(valuesType);
			Description = new LocalizableString(valuesType.Assembly.GetName().Name, valuesType.Name + ".Caption").Value + ". " +
				string.Format((string)new LocalizableString("Norlelia.Common", "EnumCommandLineParameter.ValuesDescriptionMessage"), StringUtilities.Concat(possibleValues));
		}

		#endregion

	}

	#endregion

}
