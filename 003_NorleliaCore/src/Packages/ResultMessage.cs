/*
 * Pairs a message type with its text for a package operation; both are set only in the
 * constructor, and ToString returns just the text.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using Norlelia.Common;

	#region Class: ResultMessage

	/// <summary>
	/// A message of a package operation result.
	/// </summary>
	[Serializable]
	public class ResultMessage
	{

		#region Constructors: Public

		/// <summary>
		/// Neither argument is checked, so a null message makes ToString return null.
		/// </summary>
		public ResultMessage(MessageType messageType, string message) {
			MessageType = messageType;
			Message = message;
		}

		#endregion

		#region Properties: Public

		public MessageType MessageType { get; private set; }

		public string Message { get; private set; }

		#endregion

		#region Methods: Public

		public override string ToString() {
			return Message;
		}

		#endregion

	}

	#endregion
}
