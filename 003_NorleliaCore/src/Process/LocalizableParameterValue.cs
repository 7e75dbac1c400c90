namespace Norlelia.Core.Process
{

	#region Class: LocalizableParameterValue

	/// <summary>
	/// One value of a localizable parameter item, with the flag that tells whether it is
	/// localizable text.
	/// </summary>
	public class LocalizableParameterValue
	{

		#region Constructors: Public

		public LocalizableParameterValue(string value, bool isLocalizable) {
			Value = value;
			IsLocalizable = isLocalizable;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The value.
		/// </summary>
		public string Value { get; set; }

		/// <summary>
		/// Whether the value is localizable text.
		/// </summary>
		public bool IsLocalizable { get; set; }

		#endregion

	}

	#endregion

}
