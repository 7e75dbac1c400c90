namespace Norlelia.Core.Process
{
	#region Using Directives

	using System.Linq;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	/// <summary>
	/// Диспетчер взаимодействия с элементами процесса.
	/// </summary>
	internal class ProcessFlowElementDispatcher : IProcessFlowElementDispatcher
	{

		#region Fields: Private

		/// <summary>
		/// Представление бизнес-процесса, элементами которого осуществляется взаимодействие.
		/// </summary>
		private readonly Process _process;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Инициализирует экземпляр диспетчера.
		/// </summary>
		/// <param name="process">Представление бизнес-процесса, элементами которого 
		/// осуществляется взаимодействие.</param>
		public ProcessFlowElementDispatcher(Process process) {
			_process = process;
		}

		#endregion

		#region Methods: Private

		private void ExecuteForRunningItems(IEnumerable<System.Guid> itemUIds, System.Action<ProcessActivity> action) {
			// The running elements are snapshotted once, so every identifier is matched against
			// the same set even if an action changes statuses.
			List<ProcessActivity> runningItems = GetRunningElements<ProcessActivity>().ToList();
			// Identifiers are handled in the order given; if one is not found, those before it
			// have already been acted on and the rest are not.
			foreach (System.Guid elementUId in itemUIds) {
				ProcessActivity runningItem = runningItems.FirstOrDefault(processElement => processElement.UId == elementUId);
				if (runningItem == null) {
					// An identifier with no running or failed element of activity type is an error
					// rather than something to skip.
					throw new System.InvalidOperationException();
				}
				action.Invoke(runningItem);
			}
		}

		#endregion

		#region Methods: Public
		/// <summary>
		/// Завершает выполнение операций, в результате выполнении которых создал результирующую модель.
		/// </summary>
		/// <param name="elementUIds">Глобальные идентификаторы изменяемых модели элементов процесса.</param>
		/// <param name="parameters">Параметры завершения выполнения.</param>
		public void CompleteActivityExecution(IEnumerable<System.Guid> elementUIds, params object[] parameters) {
			// Each matched activity receives the same parameters array.
			ExecuteForRunningItems(elementUIds, item => { item.CompleteExecuting(parameters); });
		}

		/// <summary>
		/// Осуществляет обработку ошибки во время выполнения операций.
		/// </summary>
		/// <param name="elementUIds">Глобальные идентификаторы элементов процесса, которые привели к ошибке.</param>
		/// <param name="parameters">Параметры отмены выполнения.</param>
		public void CancelActivityExecution(IEnumerable<System.Guid> elementUIds, params object[] parameters) {
			ExecuteForRunningItems(elementUIds, item => { item.CancelExecuting(parameters); });
		}

		/// <summary>
		/// Возвращает элементы процесса определенного типа, которые выполняются или выполнение которых
		/// завершилось ошибкой.
		/// </summary>
		/// <typeparam name="TFlowElement">Тип элемента процесса.</typeparam>
		/// <returns>Элементы процесса.</returns>
		public IEnumerable<TFlowElement> GetRunningElements<TFlowElement>() where TFlowElement: ProcessFlowElement {
			// Elements from every list in FlowElements are merged, and both Running and Error
			// count as running, so a failed step can still be completed or cancelled.
			return _process.FlowElements
				.Select(keyValuePair => keyValuePair.Value).SelectMany(elements => elements)
				.Where(element => element.Status == ProcessStatus.Running || element.Status == ProcessStatus.Error)
				.OfType<TFlowElement>().ToList().AsReadOnly();
		}

		#endregion
	}
}
