/*
 * Builds the runtime flow element for each schema element of a DCM process. It picks a builder
 * from the schema element's type, and the first matching branch wins. Schema elements that can
 * create their own instance go first, then signal and terminate events, then the DCM stage tasks,
 * then generic user tasks, sub-processes and other DCM elements. Any other type throws
 * NotSupportedException. After creation, any instance that is a DcmStageUserTask gets a dispatcher
 * bound to the current process.
 */
namespace Norlelia.Core.DcmProcess
{
	using Norlelia.Core.Process;

	#region Class: DcmProcessElementFactory

	internal class DcmProcessElementFactory : BaseProcessElementFactory
	{
		public DcmProcessElementFactory(ProcessComponentSet process)
			: base(process) {
		}
		
		private DcmChangeStageUserTask CreateChangeStageUserTask(DcmSchemaChangeStageUserTask userTaskSchema) {
			DcmChangeStageUserTask userTask = userTaskSchema.CreateProcessElement(UserConnection);
			// Owner must be the running process, because DcmChangeStageUserTask passes it to the
			// check for required uncompleted elements.
			userTask.Owner = Process;
			InitializeFlowNodeProperties(userTask, userTaskSchema);
			return userTask;
		}

		private DcmStageTransitionUserTask CreatStageTransitionUserTask(
				DcmSchemaStageTransitionUserTask userTaskSchema) {
			DcmStageTransitionUserTask stageTransitionUserTask = userTaskSchema.CreateProcessElement(this.UserConnection);
			stageTransitionUserTask.Owner = this.Process;
			InitializeFlowNodeProperties(stageTransitionUserTask, userTaskSchema);
			return stageTransitionUserTask;
		}
		
		public override ProcessFlowElement CreateProcessElement(BaseProcessSchemaElement schemaElement) {
			ProcessFlowElement instance;
			// Elements that implement IProcessElementInstanceFactory take priority over every type
			// test below.
			var instanceFactory = schemaElement as IProcessElementInstanceFactory;
			if (instanceFactory != null) {
				instance = instanceFactory.CreateProcessElement(this.UserConnection);
			} else if (schemaElement is ProcessSchemaStartSignalEvent) {
				instance = CreateStartSignalInstance();
			} else if (schemaElement is ProcessSchemaIntermediateCatchSignalEvent) {
				var schemaEvent = (ProcessSchemaIntermediateCatchSignalEvent)schemaElement;
				instance = CreateIntermediateCatchSignalInstance(schemaEvent);
			} else if (schemaElement is ProcessSchemaTerminateEvent) {
				instance = CreateTerminateEventInstance();
			} else if (schemaElement is DcmSchemaChangeStageUserTask) {
				instance = CreateChangeStageUserTask((DcmSchemaChangeStageUserTask)schemaElement);
			} else if (schemaElement is DcmSchemaStageTransitionUserTask) {
				instance = CreatStageTransitionUserTask((DcmSchemaStageTransitionUserTask)schemaElement);
			} else if (schemaElement is ProcessSchemaUserTask) {
				instance = CreateUserTaskInstance((ProcessSchemaUserTask)schemaElement);
			} else if (schemaElement is ProcessSchemaSubProcess) {
				instance = CreateSubProcessInstance((ProcessSchemaSubProcess)schemaElement);
			} else if (schemaElement is DcmSchemaElement) {
				// This is the fallback for other DCM elements, and it passes the factory itself so
				// the element can build its own instance.
				instance = ((DcmSchemaElement)schemaElement).CreateProcessElement(this);
			} else {
				throw new System.NotSupportedException();
			}
			var stageUserTask = instance as DcmStageUserTask;
			if (stageUserTask != null) {
				// Each stage user task gets its own dispatcher, created for the same process that
				// owns the task.
				var flowElementDispatcher = new ProcessFlowElementDispatcher(Process);
				stageUserTask.Initialize(flowElementDispatcher);
			}
			return instance;
		}
	}

	#endregion
}
