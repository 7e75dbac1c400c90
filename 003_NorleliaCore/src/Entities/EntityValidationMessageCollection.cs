/*
 * Collection of validation messages. It joins their texts with newlines and reports whether any
 * message is an error.
 */
namespace Norlelia.Core.Entities {
	using System.Collections.ObjectModel;
	using System.Linq;
	using Norlelia.Common;

	public class EntityValidationMessageCollection : Collection<EntityValidationMessage>
	{
		public override string ToString(){
			return StringUtilities.ConcatIfNotEmpty(from item in Items
				select item.Text, "\n");
		}
		/// <summary>
		/// Returns at the first Error message; an empty collection returns false.
		/// </summary>
		public bool HasErrors() {
			foreach (var message in this) {
				if (message.MassageType == MessageType.Error) {
					return true;
				}
			}
			return false;
		}
	}
}
