namespace Norlelia.Core.DcmProcess
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using Common;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;

	#region Class: DcmEntityUtilities

	/// <summary>
	/// Helpers that check DCM stages and required elements for entity records.
	/// </summary>
	public class DcmEntityUtilities
	{
		
		#region Constructors: Public
		
		public DcmEntityUtilities(UserConnection userConnection) {
			_userConnection = userConnection;
		}

		#endregion

		#region Fields: Private

		private readonly UserConnection _userConnection;

		#endregion
		
		#region Properties: Protected

		protected UserConnection UserConnection {
			get {
				return _userConnection;
			}
		}

		protected DcmSchemaManager DcmSchemaManager {
			get {
				return _userConnection.DcmSchemaManager;
			}
		}

		protected IProcessEngine IProcessEngine {
			get {
				return _userConnection.IProcessEngine;
			}
		}

		#endregion

		#region Methods: Private

		private static void CheckConditionData(ProcessListener listener) {
			// Listeners that carry condition data are rejected, because conditions are not handled
			// here.
			if (StringUtilities.IsNotNullOrEmpty(listener.ConditionData)) {
				throw new System.NotImplementedException("ConditionData");
			}
		}

		private static DcmSchemaStage GetPreviousSchemaStage(DcmSchema dcmSchema, Entity entity) {
			EntitySchemaColumn column = entity.Schema.Columns.GetByUId(dcmSchema.StageColumnUId);
			// Reads the stage value from before the pending change, which makes this the stage
			// being left.
			Guid previousStageId = entity.GetTypedOldColumnValue<Guid>(column);
			DcmSchemaStage stage = dcmSchema.Stages.Find(item => item.StageRecordId == previousStageId);
			return stage;
		}

		/// <summary>
		/// Получает следующего DCM-процесса.
		/// </summary>
		/// <param name="dcmSchema">The DCM-process diagram.</param>
		/// <param name="entity">The instance of business entity.</param>
		/// <returns>The next DCM-process status.</returns>
		private static DcmSchemaStage GetNextSchemaStage(DcmSchema dcmSchema, Entity entity) {
			EntitySchemaColumn column = entity.Schema.Columns.GetByUId(dcmSchema.StageColumnUId);
			// Reads the new, pending stage value.
			Guid nextStageId = entity.GetTypedColumnValue<Guid>(column);
			DcmSchemaStage stage = dcmSchema.Stages.Find(item => item.StageRecordId == nextStageId);
			return stage;
		}

		/// <summary>
		/// Получает обязательные DCM-процесса элементы для заполнения перед текущего статуса.
		/// </summary>
		/// <param name="stage">DCM-процесса текущего статуса.</param>
		/// <returns>Обязательные DCM-процесса элементы для заполнения перед текущего статуса.</returns>
		private static IEnumerable<DcmSchemaElement> GetRequiredElements(DcmSchemaStage stage) {
			// Only elements marked Required take part in stage-change validation.
			return stage.Elements
				.Where(item => item.RequiredType == RequiredType.Required);
		}

		/// <summary>
		/// Возвращает есть ли среди выполняемых экземпляров процесса элемент, соответствующий заданной схеме.
		/// </summary>
		/// <param name="process">Process instance.</param>
		/// <param name="element">The element of the circuit process.</param>
		/// <returns>True if among the executed instances of the process there is an element corresponding to the given schema; in all other cases - false.</returns>
		private static bool GetUncompletedElements(Process process, DcmSchemaElement element) {
			Dictionary<System.Guid, Collection<ProcessFlowElement>> flowElements = process.FlowElements;
			// An element that was never instantiated in the process does not count as uncompleted.
			return flowElements.ContainsKey(element.UId) && flowElements[element.UId].Any(GetIsFlowElementNotCompleted);
		}

		private static bool GetIsFlowElementNotCompleted(ProcessFlowElement instance) {
			// Running, Error and Inactive all count as unfinished. Every other status counts as
			// done.
			return instance.Status == ProcessStatus.Running || 
				instance.Status == ProcessStatus.Error ||
				instance.Status == ProcessStatus.Inactive;
		}

		/// <summary>
		/// Retrieves processes listeners for the DCM-process.
		/// </summary>
		/// <param name="listeners">Available process listeners.</param>
		/// <returns>The DCM-listeners processes.</returns>
		private static IEnumerable<ProcessListener> GetDcmProcessListeners(IEnumerable<ProcessListener> listeners) {
			// The listener is matched by exact manager name.
			return listeners.Where(item => item.ManagerName == "DcmSchemaManager");
		}

		/// <summary>
		/// Recursively gets the DCM-process sub-processes which have a status different than completed..
		/// </summary>
		/// <param name="process">Self-process.</param>
		/// <returns>A list of the DCM-process sub-processes which have a state different than completed.</returns>
		private static Collection<string> GetSubProcessUncompletedElements(Process process) {
			var elements = new Collection<string>();
			foreach (var key in process.FlowElements.Keys) {
				// Only the first unfinished instance under each key is examined.
				ProcessFlowElement flowElement = process.FlowElements[key]
					.FirstOrDefault(GetIsFlowElementNotCompleted);
				if (flowElement == null) {
					continue;
				}
				if (flowElement.IsProcess) {
					// Nested sub-processes are descended into, so the names of the deepest
					// unfinished steps are reported.
					elements.AddRange(GetSubProcessUncompletedElements((Process)flowElement));
				} else {
					var schema = (BaseProcessSchema)process.Schema;
					var element = schema.BaseElements.FindByUId(flowElement.SchemaElementUId);
					if (element != null) {
						object executionPage;
						// Elements that have a ShowExecutionPage property are reported by caption
						// alone. Other elements are prefixed with the process caption.
						if (ReflectionUtilities.TryGetPropertyValue(flowElement, "ShowExecutionPage",
							out executionPage)) {
							elements.Add((string)element.Caption);
						} else {
							elements.Add((string)schema.Caption + "." + (string)element.Caption);
						}
					}
				}
			}
			return elements;
		}

		/// <summary>
		/// Only a forward move counts as a stage change. An unknown new stage has index -1 and
		/// never counts.
		/// </summary>
		private static bool GetIsStageChanged(DcmSchema dcmSchema, DcmSchemaStage previousStage, Entity entity) {
			DcmSchemaStage stage = GetNextSchemaStage(dcmSchema, entity);
			int currentPosition = dcmSchema.Stages.IndexOf(stage);
			int previousPosition = dcmSchema.Stages.IndexOf(previousStage);
			return currentPosition > previousPosition;
		}

		private static void AddValidationMessage(Entity entity, Collection<string> invalidElements) {
			// No message is added when nothing is invalid, so an empty result leaves the
			// validation state unchanged.
			if (!invalidElements.Any()) {
				return;
			}
			entity.ValidationMessages.Add(new EntityDcmRequiredElementValidationMessage {
				Elements = invalidElements
			});
		}

		#endregion
		
		#region Methods: Public

		private List<ISchemaManagerItem<DcmSchema>> GetItemsEnabledForEntity(Guid entitySchemaUId) {
			var items = new List<ISchemaManagerItem<DcmSchema>>();
			foreach (var managerItem in DcmSchemaManager.GetItems()) {
				if (managerItem == null) {
					continue;
				}
				// Items with neither extra nor user properties are skipped before their properties
				// are read.
				if (CollectionUtilities.IsNullOrEmpty(managerItem.ExtraProperties) &&
					CollectionUtilities.IsNullOrEmpty(managerItem.UserProperties)) {
					continue;
				}
				if (GetIsItemEnabledForEntity(managerItem, entitySchemaUId)) {
					items.Add(managerItem);
				}
			}
			return items;
		}

		/// <summary>
		/// Gets the list of DCM-process stage element that has a status of incomplete and are required for with
		/// specified DCM-process status.
		/// </summary>
		/// <param name="stage">DCM-process status.</param>
		/// <param name="process">DCM-process.</param>
		/// <returns>
		/// A collection of DCM-process elements which have a status of incomplete and are required for with
		/// specified DCM-process status.
		/// </returns>
		public static Collection<string> GetRequiredUncompletedElements(DcmSchemaStage stage, Process process) {
			var elements = new Collection<string>();
			// Each required element that still has an unfinished instance adds its caption, or the
			// captions of unfinished steps inside its sub-process.
			GetRequiredElements(stage)
				.Where(element => GetUncompletedElements(process, element))
				.ForEach(element => {
					// Only the most recent instance decides whether the sub-process branch is
					// taken.
					var wrongElement = process.FlowElements[element.UId].Last();
					if (wrongElement.IsProcess) {
						Collection<string> response = GetSubProcessUncompletedElements((Process)wrongElement);
						elements.AddRange(response);
						return;
					}
					elements.Add(element.Caption);
				});
			return elements;
		}

		/// <summary>
		/// Checks the record for using it when working with the DCM-process.
		/// </summary>
		/// <param name="item">DCM schema element.</param>
		/// <param name="entitySchemaUId">The ID of the entity schema associated with the record.</param>
		/// <returns>Returns true if entity record can use DCM-process; otherwise - false.</returns>
		public virtual bool GetIsItemEnabledForEntity(ISchemaManagerItem<DcmSchema> item, Guid entitySchemaUId) {
			bool isEnabled = item.GetPropertyValue(instance => instance.Enabled);
			Guid itemEntityUId = item.GetPropertyValue(instance => instance.EntitySchemaUId);
			// Both conditions must hold: the schema is enabled and it is bound to this entity
			// schema.
			return isEnabled && itemEntityUId == entitySchemaUId;
		}
		
		/// <summary>
		/// Checks whether the entity instance can use specified by changed columns 
		/// DCM-process of specified DCM-process entity schema.
		/// </summary>
		/// <param name="entitySchemaUId">Entity schema UId.</param>
		/// <param name="changedColumns">Changed columns of entity instance.</param>
		/// <returns>True if entity instance can use DCM-process; otherwise - false.</returns>
		public virtual bool GetCanEntityUseDcm(Guid entitySchemaUId, 
			IEnumerable<EntityColumnValue> changedColumns) {
			var enabledContents = GetItemsEnabledForEntity(entitySchemaUId);
			foreach (ISchemaManagerItem<DcmSchema> content in enabledContents) {
				Guid stageColumnUId = content.GetPropertyValue(instance => instance.StageColumnUId);
				// True as soon as any enabled DCM changes its own stage column. Changes to other
				// columns do not matter.
				if (changedColumns.Any(columnValue => columnValue.Column.UId == stageColumnUId)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Searches the enabled DCM-process, processing the entity with instance.
		/// </summary>
		/// <param name="entitySchemaUId">The identifier of the entity schema associated with the instance.</param>
		/// <returns>If a suitable DCM-process is found, then his scheme is returned, otherwise Null is returned.</returns>
		[System.Obsolete("7.10 | Method is not in use and will be removed in upcoming builds")]
		public virtual DcmSchema FindEnabledDcmSchema(Guid entitySchemaUId) {
			foreach (var managerItem in DcmSchemaManager.GetItems()) {
				if (GetIsItemEnabledForEntity(managerItem, entitySchemaUId)) {
					return managerItem.Instance;
				}
			}
			return null;
		}

		/// <summary>
		/// Searches the enabled DCM-processes, processing the entity with instance.
		/// </summary>
		/// <param name="entitySchemaUId">The identifier of the entity schema associated with the instance.</param>
		/// <returns>List of active DCM-processes for a given record.</returns>
		public IEnumerable<DcmSchema> FindEnabledDcmSchemas(Guid entitySchemaUId) {
			// Lazily evaluated. The manager items are read again on each enumeration.
			foreach (var managerItem in DcmSchemaManager.GetItems()) {
				if (GetIsItemEnabledForEntity(managerItem, entitySchemaUId)) {
					yield return managerItem.Instance;
				}
			}
		}

		/// <summary>
		/// Checks that the entity has changed to the DCM-process status and that status required items are completed.
		/// </summary>
		/// <param name="entity">The entity to be validated.</param>
		/// <param name="processListeners">Available process listeners.</param>
		/// <returns>True if the entity status is valid; otherwise - false.</returns>
		/// <exception cref="System.NotImplementedException">Returns if the listener has a condition.</exception>
		public bool ValidateDcmRequiredElement(Entity entity, Collection<ProcessListener> processListeners) {
			// Each DCM listener is checked, so one record can collect messages from several
			// processes.
			foreach (var listener in GetDcmProcessListeners(processListeners)) {
				CheckConditionData(listener);
				var process = IProcessEngine.GetProcessByElementUId(listener.Id);
				var dcmSchema = (DcmSchema)process.Schema;
				DcmSchemaStage previousStage = GetPreviousSchemaStage(dcmSchema, entity);
				// Validation is skipped for an unknown old stage, for a stage with no required
				// elements, and for a move that is not forward.
				if (previousStage == null || !GetRequiredElements(previousStage).Any() ||
					!GetIsStageChanged(dcmSchema, previousStage, entity)) {
					continue;
				}
				var invalidElements = GetRequiredUncompletedElements(previousStage, process);
				AddValidationMessage(entity, invalidElements);
			}
			// The result also reflects validation errors that were added before this call.
			return !entity.ValidationMessages.HasErrors();
		}

		#endregion
		
	}

	#endregion
}
