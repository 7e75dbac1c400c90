namespace Norlelia.Core.Packages
{
	using System;
	using Norlelia.Common;

	#region Class: ItemValidationMessage

	/// <summary>
	/// Represents package validation message.
	/// </summary>
	[Serializable]
	public class ItemValidationMessage
	{

		#region Constructors: Public

		/// <summary>
		/// Create new instance <see cref="ItemValidationMessage"/>.
		/// </summary>
		/// <param name="item">Instance <see cref="Descriptor"/>.</param>
		/// <param name="message">Instance <see cref="ResultMessage"/>.</param>
		public ItemValidationMessage(Descriptor item, ResultMessage message) {
			// Neither argument is checked, so Item and Message may be null.
			Item = item;
			Message = message;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets instance <see cref="Descriptor"/>.
		/// </summary>
		public Descriptor Item {
			// Public setters let a handler replace the item or message after construction.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets validation messages.
		/// </summary>
		public ResultMessage Message {
			get;
			set;
		}

		#endregion

	}

	#endregion
}
