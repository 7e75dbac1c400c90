/*
 * Passes messages in process between two lazily created items: a message given to the flow engine
 * item is invoked on the task executor item, and a message given to the task executor item is
 * invoked on the flow engine item. IsExternalQueue is false, so the provider also runs the flow
 * service in process, and Dispose does nothing.
 */
namespace Norlelia.Core.Process {
	#region Using Directives

	using System;
	using Norlelia.Core.Factories;

	#endregion

	public class QueueEmulator : IMessageQueueManager, IDisposable
	{

		#region Fields: Private

		QueueEmulatorItem _flowEngineInstance;
		QueueEmulatorItem _taskExecutorInstance;

		#endregion

		#region Properties: Public

		public IMessageQueueManagerItem FlowEngineInstance {
			get {
				if (_flowEngineInstance == null) {
					InitializeFlowEngine();
				}
				return _flowEngineInstance;
			}
		}

		public IMessageQueueManagerItem TaskExecutorInstance {
			get {
				if (_taskExecutorInstance == null) {
					InitializeTaskExecutorTask();
				}
				return _taskExecutorInstance;
			}
		}

		public bool IsExternalQueue {
			get {
				return false;
			}
		}

		#endregion

		#region Methods: Private

		private void InitializeFlowEngine() {
			// The other item's field is read only when a message arrives, and is created then
			// if it does not exist yet.
			_flowEngineInstance = new QueueEmulatorItem((TaskServiceQueueItem message) => {
				if (_taskExecutorInstance == null) {
					InitializeTaskExecutorTask();
				}
				_taskExecutorInstance.InvokeMessage(message);
			});
		}

		/// <summary>
		/// The lambda reads _flowEngineInstance when a message arrives, not when the item is
		/// created.
		/// </summary>
		private void InitializeTaskExecutorTask() {
			_taskExecutorInstance = new QueueEmulatorItem((TaskServiceQueueItem message) => {
				_flowEngineInstance.InvokeMessage(message);
			});
		}

		#endregion

		#region Methods: Public

		public void Dispose() {
		}
		#endregion

	}

}
