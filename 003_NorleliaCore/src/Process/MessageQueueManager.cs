namespace Norlelia.Core.Process
{

	#region Class: MessageQueueManager

	/// <summary>
	/// Creates the message queues between the flow engine and the task service.
	/// </summary>
	public static class MessageQueueManager
	{

		#region Methods: Public

		/// <summary>
		/// Creates the queues: in-process queues, which hand each message straight to the other
		/// side.
		/// </summary>
		public static IMessageQueueManager Create() {
			return new QueueEmulator();
		}

		#endregion

	}

	#endregion

}
