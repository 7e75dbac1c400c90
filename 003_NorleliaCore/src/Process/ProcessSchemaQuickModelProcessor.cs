/*
 * Rebuilds a process schema from a quick model, in which each step becomes a user task.
 * ProcessQuickModel clears the schema's flow elements and lanes and places one user task per step
 * from left to right, 150 units apart. It creates a lane the first time a step owner appears, then
 * adds a start event on the left and a terminate event after the last step.
 * CreateTransitionsBetweenSteps then links the start event and the steps with sequence flows,
 * turns each step with an XOR branch into conditional flows plus a default flow, and links every
 * step still lacking an incoming flow to the start event. The schema's first lane set must already
 * exist.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using Norlelia.Common;
using Norlelia.Core.DB;

namespace Norlelia.Core.Process {

	#region Class: ProcessSchemaQuickModelProcessor

	/// <summary>
	/// Adapter for ProcessSchemaQuickModel object.
	/// </summary>
	internal class ProcessSchemaQuickModelProcessor {

		#region Constants: Private

		/// <summary>
		/// Manager name written as OwnerSchemaManagerName on the flows, lanes and user tasks
		/// created here.
		/// </summary>
		private const string _ownerSchemaManagerName = "ProcessSchemaManager";

		#endregion

		#region Methods: Private

		#region Методы для работы с элементами End/Start событие.

		/// <summary>
		/// Creates instance of <see cref="ProcessSchemaConditionalFlow" /> using quick model parameters.
		/// </summary>
		/// <param name="processSchema">Process schema.</param>
		/// <returns>Instance of <see cref="ProcessSchemaConditionalFlow" />.</returns>
		private ProcessSchemaConditionalFlow CreateProcessSchemaConditionalFlow(ProcessSchema processSchema,
				Guid startElementUId, Guid finishElementUId) {
			// Each call gets a new UId. The caption and selected results are filled in afterwards
			// by CreateProcessSchemaConditionalFlows.
			return new ProcessSchemaConditionalFlow(processSchema) {
				UId = Guid.NewGuid(),
				FlowType = ProcessSchemaEditSequenceFlowType.Conditional,
				SourceRefUId = startElementUId,
				TargetRefUId = finishElementUId,
				SourceSequenceFlowPointLocalPosition = new Point(1, 0),
				TargetSequenceFlowPointLocalPosition = new Point(-1, 0),
				DragGroupName = "SequenceFlow",
				ManagerItemUId = ProcessSchemaElementManager.ConditionalFlowUId,
				OwnerSchemaManagerName = _ownerSchemaManagerName,
				CreatedInSchemaUId = processSchema.UId,
				Name = null
			};
		}

		/// <summary>
		/// Creates <see cref="ProcessSchemaSequenceFlow" /> using quick model parameters.
		/// </summary>
		/// <param name="processSchema">Process schema.</param>
		/// <returns>Instance of <see cref="ProcessSchemaSequenceFlow" />.</returns>
		private ProcessSchemaSequenceFlow CreateProcessSchemaSequenceFlow(ProcessSchema processSchema,
				Guid startElementUId, Guid finishElementUId) {
			// Each call gets a new UId. The else branch later changes FlowType on the returned
			// flow to Default.
			return new ProcessSchemaSequenceFlow(processSchema, ProcessSchemaEditSequenceFlowType.Sequence) {
				UId = Guid.NewGuid(),
				SourceRefUId = startElementUId,
				TargetRefUId = finishElementUId,
				SourceSequenceFlowPointLocalPosition = new Point(1, 0),
				TargetSequenceFlowPointLocalPosition = new Point(-1, 0),
				DragGroupName = "SequenceFlow",
				ManagerItemUId = ProcessSchemaElementManager.SequenceFlowUId,
				OwnerSchemaManagerName = _ownerSchemaManagerName,
				CreatedInSchemaUId = processSchema.UId,
				Name = null
			};
		}

		/// <summary>
		/// Creates instance of <see cref="ProcessSchemaStartEvent" /> using quick model parameters.
		/// </summary>
		/// <param name="processSchema">Process schema.</param>
		/// <returns>Instance of <see cref="ProcessSchemaStartEvent" />.</returns>
		private ProcessSchemaStartEvent CreateProcessSchemaStartEvent(
				QuickModelClientConfig quickModelConfig, ProcessSchema processSchema, Point position, Guid containerUId) {
			var startEvent = new ProcessSchemaStartEvent(processSchema) {
				Name = "StartEvent1",
				UId = Guid.NewGuid(),
				ContainerUId = containerUId,
				Position = position,
				DragGroupName = "Event",
				ManagerItemUId = ProcessSchemaElementManager.StartEventUId,
				CreatedInSchemaUId = processSchema.UId,
				Caption = quickModelConfig.StartStepCaption
			};
			startEvent.InitializeProperties();
			return startEvent;
		}

		/// <summary>
		/// Creates instance of <see cref="ProcessSchemaTerminateEvent" /> using quick model parameters.
		/// </summary>
		/// <param name="processSchema">Process schema.</param>
		/// <returns>Instance of <see cref="ProcessSchemaTerminateEvent" />.</returns>
		private ProcessSchemaTerminateEvent CreateProcessSchemaTerminateEvent(
				QuickModelClientConfig quickModelConfig, ProcessSchema processSchema, Point position, Guid containerUId) {
			// The terminate event gets a fixed UId instead of a new one, so the end element has
			// the same UId in every schema built here. A step whose NextStep holds this UId is
			// linked to the end.
			Guid finishFlowElementUId = new Guid("CAF33CE3-FAD1-4581-AB17-F40239D6044B");
			var terminateEvent = new ProcessSchemaTerminateEvent(processSchema) {
				Name = "TerminateEvent1",
				UId = finishFlowElementUId,
				ContainerUId = containerUId,
				Position = position,
				DragGroupName = "Event",
				ManagerItemUId = ProcessSchemaElementManager.TerminateEventUId,
				CreatedInSchemaUId = processSchema.UId,
				Caption = quickModelConfig.EndStepCaption
			};
			terminateEvent.InitializeProperties();
			return terminateEvent;
		}
		#endregion

		#region Методы для работы с элементами "Задача пользователю".

		/// <summary>
		/// Creates and initializes instance of <see cref="ProcessSchemaUserTask" /> class.
		/// </summary>
		/// <param name="processSchema">Process schema.</param>
		/// <param name="step">Step configuration.</param>
		/// <param name="position">Element position.</param>
		/// <returns>Instance of <see cref="ProcessSchemaUserTask" />.</returns>
		private ProcessSchemaUserTask CreateProcessSchemaUserTask(
				UserConnection userConnection, ProcessSchema processSchema, QuickModelStep step, Point position) {
			// The task schema is looked up by the step type in SysProcessUserTask, and the same
			// value serves as both the task's schema and its ManagerItemUId.
			Guid schemaUId = GetUserTaskSchemaUId(userConnection, step.Type);
			var userTask = new ProcessSchemaUserTask(processSchema, userConnection.ProcessUserTaskSchemaManager.Name,
					schemaUId) {
				UId = step.UId,
				Name = step.Name,
				Caption = step.Caption,
				Position = position,
				DragGroupName = "Task",
				ManagerItemUId = schemaUId,
				CreatedInSchemaUId = processSchema.UId,
				OwnerSchemaManagerName = _ownerSchemaManagerName,
				IsLogging = true
			};
			// Parameters are synchronized first so that SetUserTaskParameterConstValue can find
			// them by name; any name the task schema lacks is skipped silently.
			userTask.SynchronizeParameters();
			// The remaining calls write fixed defaults as strings: the step caption as title, a
			// category derived from the step type, start and duration values, a reminder value,
			// and visibility in the scheduler.
			SetUserTaskParameterConstValue(userTask, "Title", step.Caption);
			SetUserTaskParameterConstValue(userTask, "ActivityCategory", GetActivityCategory(step.Type));
			SetUserTaskParameterConstValue(userTask, "StartIn", "0");
			SetUserTaskParameterConstValue(userTask, "StartInPeriod", "0");
			SetUserTaskParameterConstValue(userTask, "Duration", "20");
			SetUserTaskParameterConstValue(userTask, "DurationPeriod", "0");
			SetUserTaskParameterConstValue(userTask, "RemindBefore", "5");
			SetUserTaskParameterConstValue(userTask, "RemindBeforePeriod", "0");
			SetUserTaskParameterConstValue(userTask, "ShowInScheduler", "true");
			// OwnerId is set only when the step's owner unit is a user; for other unit types the
			// parameter keeps its synchronized value.
			if (step.SysAdminUnitType == DB.SysAdminUnitType.User) {
				SetUserTaskParameterConstValue(userTask, "OwnerId", step.ContactId.ToString());
			}
			return userTask;
		}

		#endregion

		#region Методы для создания переходов.

		/// <summary>
		/// Creates consequent transitions in schema between defined steps.
		/// </summary>
		/// <param name="processSchema">Process schema.</param>
		/// <param name="quickModelConfig">Configuration of quick model.</param>
		/// <param name="startEvent">Object of process start.</param>
		/// <param name="terminateEvent">Object of process end.</param>
		private void CreateTransitionsBetweenSteps(ProcessSchema processSchema, ProcessSchemaStartEvent startEvent,
				ProcessSchemaTerminateEvent terminateEvent, QuickModelClientConfig quickModelConfig) {
			List<QuickModelStep> quickModelSteps = quickModelConfig.QuickModelSteps;
			// With no steps, the start event is linked straight to the terminate event and nothing
			// else is created.
			if (quickModelSteps.Count == 0) {
				ProcessSchemaSequenceFlow sequenceFlow =
					CreateProcessSchemaSequenceFlow(processSchema, startEvent.UId, terminateEvent.UId);
				sequenceFlow.AddToProcessSchema();
				return;
			}
			// Only the first step in the list gets a flow from the start event here; other steps
			// are reached through NextStep or through LinkStartedFlowElements.
			QuickModelStep lastConfig = quickModelSteps[0];
			ProcessSchemaSequenceFlow processSchemaSequenceFlow =
				CreateProcessSchemaSequenceFlow(processSchema, startEvent.UId, lastConfig.UId);
			processSchemaSequenceFlow.AddToProcessSchema();
			for (int i = 0; i < quickModelSteps.Count; i++) {
				lastConfig = quickModelSteps[i];
				// A step with an empty NextStep gets no outgoing flow at all.
				if (!lastConfig.NextStep.IsEmpty()) {
					if (lastConfig.XorConditionalBranch == null) {
						// The target is NextStep, which may be the terminate event's fixed UId or
						// another step's UId.
						Guid finishFlowElementUId = (lastConfig.NextStep == terminateEvent.UId) ? terminateEvent.UId :
							lastConfig.NextStep;
						processSchemaSequenceFlow = CreateProcessSchemaSequenceFlow(processSchema, lastConfig.UId,
							finishFlowElementUId);
						processSchemaSequenceFlow.AddToProcessSchema();
					} else {
						// A step with an XOR branch gets conditional flows and an else flow
						// instead of the plain flow to NextStep.
						CreateProcessSchemaConditionalFlows(processSchema, quickModelConfig, lastConfig);
					}
				}
			}
			// Runs last so that every flow created above counts as an incoming flow.
			LinkStartedFlowElements(processSchema, startEvent, quickModelSteps);
		}


		/// <summary>
		/// Gets text representation of activity category.
		/// </summary>
		/// <param name="stepType">Step type.</param>
		/// <returns>Text representation of activity category.</returns>
		private string GetActivityCategory(Guid stepType) {
			// The step type is compared through its lowercase string form, and any type not listed
			// falls through to the default category.
			switch (stepType.ToString()) {
				case "6e44433a-714b-4002-9426-a489af9e9aa6":
					return "8038a396-7825-e011-8165-00155d043204";
				case "170fa525-3d71-4c51-a0eb-b7e3e7c3010e":
					return "e52bd583-7825-e011-8165-00155d043204";
				default:
					return "f51c4643-58e6-df11-971b-001d60e938c6";
			}
		}

		/// <summary>
		/// Возвращает идентификатор схемы задачи пользователю.
		/// </summary>
		private Guid GetUserTaskSchemaUId(UserConnection userConnection, Guid typeId) {
			var select = new Select(userConnection)
				.Column("SysUserTaskSchemaUId")
				.From("SysProcessUserTask")
				.Where("Id").IsEqual(Column.Parameter(typeId));
			Guid result = select.ExecuteScalar<Guid>();
			return result;
		}

		/// <summary>
		/// У всех элементов УП в схеме без входящих потоков создаёт входящий поток
		/// из элемента Запуск бизнес-процесса.
		/// </summary>
		/// <param name="processSchema">Схема бизнес-процесса.</param>
		/// <param name="startEvent">Элемент Запуск бизнес-процесса.</param>
		/// <param name="quickModelSteps">Шаги быстрой модели.</param>
		private void LinkStartedFlowElements(ProcessSchema processSchema, ProcessSchemaStartEvent startEvent,
				IEnumerable<QuickModelStep> quickModelSteps) {
			// Each step is checked against all flow elements in the schema. For example, if the
			// first step A has NextStep B and a step C is never targeted, A already has the start
			// flow, B is reached from A, and only C gets a new flow from the start event.
			foreach (QuickModelStep step in quickModelSteps) {
				bool hasIncomingFlows = false;
				foreach (ProcessSchemaFlowElement flowElement in processSchema.FlowElements) {
					var sequence = flowElement as ProcessSchemaSequenceFlow;
					if (sequence != null &&
							sequence.TargetRefUId == step.UId) {
						hasIncomingFlows = true;
						break;
					}
				}
				if (!hasIncomingFlows) {
					ProcessSchemaSequenceFlow processSchemaSequenceFlow =
							CreateProcessSchemaSequenceFlow(processSchema, startEvent.UId, step.UId);
					processSchemaSequenceFlow.AddToProcessSchema();
				}
			}
		}

		/// <summary>
		/// Sets constant value for user task parameter.
		/// </summary>
		/// <param name="userTask">User task schema item.</param>
		/// <param name="parameterName">Parameter name.</param>
		/// <param name="value">Parameter value.</param>
		private void SetUserTaskParameterConstValue(ProcessSchemaUserTask userTask, string parameterName,
				string value) {
			// A parameter that does not exist on the task leaves it unchanged, with no error.
			ProcessSchemaParameter parameter = userTask.Parameters.FindByName(parameterName);
			if (parameter == null) {
				return;
			}
			// The value becomes a constant source, and ModifiedInSchemaUId marks the change as
			// made in this schema.
			parameter.SourceValue.Source = ProcessSchemaParameterValueSource.ConstValue;
			parameter.SourceValue.Value = value;
			parameter.SourceValue.ModifiedInSchemaUId = userTask.ProcessSchema.UId;
		}

		#endregion

		#region Методы для работы с центрами ответственности

		/// <summary>
		/// Creates instance of lane using quick model step.
		/// </summary>
		/// <param name="step">Quick model step configuration.</param>
		/// <param name="size">Lane size.</param>
		/// <returns>Instance of <see cref="ProcessSchemaLane" />.</returns>
		private ProcessSchemaLane CreateProcessSchemaLane(UserConnection userConnection, ProcessSchema processSchema,
				QuickModelStep step, Size size) {
			// The lane UId is taken from the step owner, so later steps with the same owner find
			// this lane through FindByUId. With a null step, the fallback lane gets a new UId and
			// no caption.
			var schemaLane = new ProcessSchemaLane(processSchema) {
				UId = step != null ? step.Owner : Guid.NewGuid(),
				Caption = step != null ? step.OwnerDisplayValue : null,
				Size = size,
				IsExpanded = true,
				DragGroupName = "Lane",
				ManagerItemUId = ProcessSchemaElementManager.LaneUId,
				OwnerSchemaManagerName = _ownerSchemaManagerName,
				CreatedInSchemaUId = processSchema.UId
			};
			schemaLane.AssignDefaultUserContexts(userConnection);
			return schemaLane;
		}

		#endregion

		#region Методы для работы с условными переходами.

		/// <summary>
		/// Создает переходы с условием.
		/// </summary>
		/// <param name="processSchema">Схема процесса.</param>
		/// <param name="quickModelConfig">Конфигурация быстрой модели.</param>
		/// <param name="step">Конфигурация шага быстрой модели.</param>
		private void CreateProcessSchemaConditionalFlows(ProcessSchema processSchema,
				QuickModelClientConfig quickModelConfig, QuickModelStep step) {
			// Keyed by the target element, so conditions that lead to the same element are merged
			// into one conditional flow.
			var conditions = new Dictionary<Guid, ProcessSchemaConditionalFlow>();
			foreach (XorCondition xorCondition in step.XorConditionalBranch.Conditions) {
				Guid endElement = xorCondition.ThenExecuteFlowElementUId;
				Guid ifCompletedFlowElementUId = xorCondition.IfCompletedFlowElementUId;
				var isNewCondition = false;
				ProcessSchemaConditionalFlow condition;
				if (!conditions.TryGetValue(xorCondition.ThenExecuteFlowElementUId, out condition)) {
					condition = CreateProcessSchemaConditionalFlow(processSchema, step.UId, endElement);
					conditions.Add(endElement, condition);
					isNewCondition = true;
				}
				// Results are grouped by the element whose completion is checked. For example, two
				// conditions targeting T that both check element E, with results R1 and R2,
				// produce one flow whose map holds E → [R1, R2].
				Dictionary<Guid, Collection<Guid>> results = condition.ProcessActivitiesSelectedResults;
				Collection<Guid> valuesForKey;
				if (!results.TryGetValue(ifCompletedFlowElementUId, out valuesForKey)) {
					valuesForKey = new Collection<Guid>();
					results.Add(ifCompletedFlowElementUId, valuesForKey);
				}
				valuesForKey.Add(xorCondition.CompletedWithResultUId);
				// The flow is added to the schema only when it is first created; merged conditions
				// only extend it.
				if (isNewCondition) {
					condition.AddToProcessSchema();
				}
				//Необходимое для отображения условного перехода описание:
				string ifCompletedFlowElementCaption = ifCompletedFlowElementUId == step.UId
						? step.Caption : processSchema.FlowElements.GetByUId(ifCompletedFlowElementUId).Caption.Value;
				// ActivityResults is indexed by the result UId to get the text shown after the
				// equals sign.
				string completedResult = quickModelConfig.ActivityResults[xorCondition.CompletedWithResultUId];
				string prefix = ifCompletedFlowElementCaption + " = " + completedResult;
				// For a merged flow, the new clause is appended after a comma and a line break,
				// for example "Task1 = Done," followed by "Task2 = Done" on the next line.
				if (!isNewCondition) {
					prefix = (string)condition.Caption + "," + Environment.NewLine + prefix;
				}
				condition.Caption.SetCultureValue(GeneralResourceStorage.CurrentCulture, prefix);
			}
			ProcessSchemaSequenceFlow elseSequenceFlow =
					CreateProcessSchemaSequenceFlow(processSchema, step.UId, step.XorConditionalBranch.ElseExecuteFlowElement);
			// The else flow is marked as the Default flow of the step's branch.
			elseSequenceFlow.FlowType = ProcessSchemaEditSequenceFlowType.Default;
			elseSequenceFlow.AddToProcessSchema();
		}

		#endregion

		#endregion

		#region Methods: Public

		/// <summary>
		/// Fills the process schema with elements built from the quick model.
		/// </summary>
		/// <param name="userConnection">User connection.</param>
		/// <param name="processSchema">Schema of process to create.</param>
		/// <param name="quickModelConfig">Quick model.</param>
		public virtual void ProcessQuickModel(UserConnection userConnection, ProcessSchema processSchema,
				QuickModelClientConfig quickModelConfig) {
			// Every lane created here gets this size.
			Size size = new Size(700, 200);
			// The first lane set must exist; its caption is set to the schema caption in the
			// current culture.
			ProcessSchemaLaneSet laneSet = processSchema.LaneSets[0];
			laneSet.Caption.SetCultureValue(GeneralResourceStorage.CurrentCulture, processSchema.Caption);
			ProcessSchemaLaneCollection lanes = laneSet.Lanes;
			//Чистка старой бизнес-процесса
			processSchema.FlowElements.Clear();
			lanes.Clear();
			//Расположение шагов.
			int x = 100;
			ProcessSchemaFlowElement lastStep = null;
			foreach (QuickModelStep step in quickModelConfig.QuickModelSteps) {
				x += 150;
				ProcessSchemaLane processSchemaLane = laneSet.Lanes.FindByUId(step.Owner);
				if (processSchemaLane == null) {
					processSchemaLane = CreateProcessSchemaLane(userConnection, processSchema, step, size);
					// The name uses the lane count before insertion, so the first lane is "Lane0"
					// and the second is "Lane1".
					processSchemaLane.Name = "Lane" + lanes.Count.ToString(System.Globalization.CultureInfo.InvariantCulture);
					// Inserting at index 0 puts the newest owner's lane first, so the lane of the
					// first step ends up last.
					lanes.Insert(0, processSchemaLane);
				}
				var userTask = CreateProcessSchemaUserTask(userConnection, processSchema, step, new Point(x, 70));
				userTask.ContainerUId = processSchemaLane.UId;
				processSchema.FlowElements.Add(userTask);
				lastStep = userTask;
			}
			// With no steps, one fallback lane without an owner is added so that the events have a
			// container.
			if (lanes.Count == 0) {
				lanes.Add(CreateProcessSchemaLane(userConnection, processSchema, null, size));
			}
			// The last lane holds the first step's owner, or is the fallback lane, and the start
			// event is placed in it.
			Guid pool = lanes[lanes.Count - 1].UId;
			Point point = new Point(100, 84);
			ProcessSchemaStartEvent startEvent = CreateProcessSchemaStartEvent(
					quickModelConfig, processSchema, point, pool);
			processSchema.FlowElements.Add(startEvent);
			// With three steps x is 550, so the terminate event sits at 700; with no steps it sits
			// at 250.
			point = new Point(x + 150, 84);
			// The terminate event goes into the lane of the last step, or into the start event's
			// lane when there are no steps.
			Guid containerUId = (lastStep != null) ? lastStep.ContainerUId : pool;
			ProcessSchemaTerminateEvent terminateEvent = CreateProcessSchemaTerminateEvent(
					quickModelConfig, processSchema, point, containerUId);
			processSchema.FlowElements.Add(terminateEvent);
			// Transitions are built only after all elements exist, because conditional captions
			// look up elements by UId.
			CreateTransitionsBetweenSteps(processSchema, startEvent, terminateEvent, quickModelConfig);
		}

		#endregion

	}

	#endregion

}
