namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;

	#region Class: ProcessInteractionManager

	/// <summary>
	/// Hands the execution data of the process elements that wait for the user (user tasks) to the
	/// collectors open on the process engine, so that a service returns them with its response.
	/// </summary>
	public class ProcessInteractionManager
	{

		#region Class: ExecutionDataCollector

		private class ExecutionDataCollector : IProcessExecutionDataProvider
		{
			private readonly ProcessInteractionManager _manager;
			private readonly List<string> _items = new List<string>();

			public ExecutionDataCollector(ProcessInteractionManager manager) {
				_manager = manager;
			}

			public void Add(string executionData) {
				lock (_items) {
					_items.Add(executionData);
				}
			}

			public string GetExecutionData() {
				lock (_items) {
					return "[" + string.Join(",", _items) + "]";
				}
			}

			public void Dispose() {
				_manager.RemoveCollector(this);
			}
		}

		#endregion

		#region Fields: Private

		private readonly List<ExecutionDataCollector> _collectors = new List<ExecutionDataCollector>();

		#endregion

		#region Methods: Private

		private void RemoveCollector(ExecutionDataCollector collector) {
			lock (_collectors) {
				_collectors.Remove(collector);
			}
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Gives the execution data of a waiting element to every open collector; empty data is left out.
		/// </summary>
		internal void AddExecutionData(string executionData) {
			if (string.IsNullOrEmpty(executionData)) {
				return;
			}
			lock (_collectors) {
				foreach (ExecutionDataCollector collector in _collectors) {
					collector.Add(executionData);
				}
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Opens a collector of the execution data of the elements that come to wait for the user until
		/// it is disposed.
		/// </summary>
		/// <param name="changeInteractionMode">Whether the processes run meanwhile change to the
		/// interactive mode; only false (keep the mode) is supported.</param>
		/// <exception cref="NotSupportedException"><paramref name="changeInteractionMode"/> is true.</exception>
		public IProcessExecutionDataProvider CollectExecutionData(bool changeInteractionMode) {
			if (changeInteractionMode) {
				throw new NotSupportedException(nameof(changeInteractionMode));
			}
			var collector = new ExecutionDataCollector(this);
			lock (_collectors) {
				_collectors.Add(collector);
			}
			return collector;
		}

		#endregion

	}

	#endregion

}
