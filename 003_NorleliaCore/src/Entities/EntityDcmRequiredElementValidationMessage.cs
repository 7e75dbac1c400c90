/*
 * Validation message that names required elements. Text puts a localized heading first and then
 * the joined element list, with each element after "\n- ".
 */
namespace Norlelia.Core.Entities {
	using System.Collections.Generic;
	using Norlelia.Common;

	public class EntityDcmRequiredElementValidationMessage : EntityValidationMessage
	{
		public IEnumerable<string> Elements { get; set; }
		
		private LocalizableString _validationMessage;
		private LocalizableString ValidationMessage {
			get {
				// The localized string is created on first access and reused after that.
				return _validationMessage ?? (_validationMessage =
					new LocalizableString("Norlelia.Core", "Entity.Exception.DcmElemntIsRequired"));
			}
		}

		public override string Text{
			get {
				return (string)ValidationMessage + "\n- " + StringUtilities.ConcatIfNotEmpty(Elements, "\n- ");
			}
		}
	}
}
