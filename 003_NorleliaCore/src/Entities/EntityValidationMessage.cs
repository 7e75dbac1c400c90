/*
 * One validation message: its text, the column it concerns, and a type that defaults to Error.
 */
namespace Norlelia.Core.Entities
{
	using Norlelia.Common;

	public class EntityValidationMessage
	{
		/// <summary>
		/// Because the default is Error, a new message counts in HasErrors unless its type is
		/// changed.
		/// </summary>
		private MessageType _massageType = MessageType.Error;
		public MessageType MassageType
		{
			get
			{
				return _massageType;
			}
			set
			{
				_massageType = value;
			}
		}

		public virtual string Text { get; set; }

		public EntitySchemaColumn Column { get; set; }
	}
}
