namespace Norlelia.Core.Campaign
{

	#region Class: ElementValidationInfo

	/// <summary>
	/// A validation message about an element of a campaign schema.
	/// </summary>
	public class ElementValidationInfo
	{

		#region Properties: Public

		/// <summary>
		/// The message.
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// Whether the message is a warning, which does not keep the campaign from starting when warnings are
		/// allowed; otherwise it is an error.
		/// </summary>
		public bool IsWarning { get; set; }

		#endregion

		#region Methods: Public

		public override string ToString() {
			return Message ?? string.Empty;
		}

		#endregion

	}

	#endregion

}
