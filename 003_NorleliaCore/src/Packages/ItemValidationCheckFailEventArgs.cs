namespace Norlelia.Core.Packages
{

	#region Class: ItemValidationCheckFailEventArgs

	/// <summary>
	/// Represents event <see cref="ItemValidationCheckFailEventArgs"/> data.
	/// </summary>
	public class ItemValidationCheckFailEventArgs
	{

		#region Constructors: Public

		/// <summary>
		///  Create new instance of <see cref="ItemValidationCheckFailEventArgs"/>.
		/// </summary>
		/// <param name="validationMessage">Instance <see cref="ItemValidationMessage"/>.</param>
		public ItemValidationCheckFailEventArgs(ItemValidationMessage validationMessage) {
			// Unlike the other event data types here, this class does not derive from EventArgs;
			// the message is read-only after construction.
			ValidationMessage = validationMessage;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets instance <see cref="ItemValidationMessage"/>.
		/// </summary>
		public ItemValidationMessage ValidationMessage {
			get;
			private set;
		}

		#endregion
	}

	#endregion
}
