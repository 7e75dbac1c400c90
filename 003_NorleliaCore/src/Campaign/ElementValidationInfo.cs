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

		#endregion

		#region Methods: Public

		public override string ToString() {
			return Message ?? string.Empty;
		}

		#endregion

	}

	#endregion

}
