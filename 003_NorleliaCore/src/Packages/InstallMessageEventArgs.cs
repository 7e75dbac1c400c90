/*
 * Carries one message raised during package installation together with its MessageType. Both are
 * set once by the constructor and event handlers can only read them.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using Norlelia.Common;

	#region Class: InstallMessageEventArgs

	/// <summary>
	/// Arguments of a message of package installation.
	/// </summary>
	public class InstallMessageEventArgs : EventArgs
	{

		#region Constructors: Public

		public InstallMessageEventArgs(MessageType messageType, string message) {
			MessageType = messageType;
			Message = message;
		}

		#endregion

		#region Properties: Public

		public MessageType MessageType { get; private set; }

		public string Message { get; private set; }

		#endregion

	}

	#endregion
}
