namespace Norlelia.Core.Process
{
	public enum LocalizableParameterValuesJsonConverterBehavior
	{
		/// <summary>
		/// Common behavior.
		/// </summary>
		Normal,

		/// <summary>
		/// Do not consider localizibility attributes.
		/// For example;  locpath attributes in data model.
		/// </summary>
		IgnoreLczValues
	}
}
