/*
 * Emulates a message queue inside one process: Send passes each item to the delegate given to the
 * constructor, and InvokeMessage raises ReceiveMessage for subscribers such as a task service.
 * Raising either event with no subscriber throws instead of dropping the message.
 */
namespace Norlelia.Core.Process
{
	using System;
	using Newtonsoft.Json;
	using Norlelia.Common;

	/// <summary>
	/// Message queue emulator for working within the framework of one process.
	/// </summary>
	public class QueueEmulatorItem: IMessageQueueManagerItem
	{

		#region Constructors: Public

		public QueueEmulatorItem(Action<TaskServiceQueueItem> sendMessageDel) {
			_sendMessageAction = sendMessageDel;
		}

		#endregion

		#region Events

		public event Action<string> Error;

		/// <summary>
		/// Throws when nothing is subscribed, so an error message is never lost without notice.
		/// </summary>
		private void OnError(string message) {
			if (Error == null) {
				throw new ArgumentNullOrEmptyException(	
					string.Format(new LocalizableString(GetType().Assembly.GetName().Name, "QueueEmulatorItem.Exception.SubscribersAreNotFound")));
			}
			Error(message);
		}

		public event Action<TaskServiceQueueItem> ReceiveMessage;

		private void OnReceiveMessage(TaskServiceQueueItem message) {
			if (ReceiveMessage == null) {
				throw new ArgumentNullOrEmptyException(	
					string.Format(new LocalizableString(GetType().Assembly.GetName().Name, "QueueEmulatorItem.Exception.SubscribersAreNotFound")));
			}
			ReceiveMessage(message);
		}

		#endregion

		#region Fields: Private

		private readonly Action<TaskServiceQueueItem> _sendMessageAction;

		#endregion

		#region Methods: Public

		/// <summary>
		/// Sending a message to the current process emulator.
		/// </summary>
		public void InvokeMessage(TaskServiceQueueItem message) {
			OnReceiveMessage(message);
		}

		public void Dispose() {}

		/// <summary>
		/// priority is not used; the message goes straight to the send delegate on the caller's
		/// thread.
		/// </summary>
		public void Send(TaskServiceQueueItem message, byte priority = 0) {
			_sendMessageAction(message);
		}


		#endregion

	}
}
