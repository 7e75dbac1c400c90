/*
 * Turns process schema elements into runtime flow elements. CreateProcessElement casts the
 * incoming element and hands it to CreateFlowElementInstance. That method switches on the
 * element's BpmnElementName code, casts to the matching schema subtype and calls a builder for
 * that kind. Most builders create the runtime element and then copy shared node settings through
 * InitializeFlowNodeProperties from the base class. The formula-task builder also resolves the
 * result parameter's value type through the flow schema generator given to the constructor.
 */
namespace Norlelia.Core.Process
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core.Factories;

	/// <summary>
	/// Factory of the business-process elements.
	/// </summary>
	internal class ProcessElementFactory : BaseProcessElementFactory
	{
		#region Constructors: Public
		public ProcessElementFactory(ProcessComponentSet process, IFlowSchemaGenerator flowSchemaGenerator) : base(process) {
			// Checked once here because CreateProcessFormulaTask uses the generator with no null
			// test of its own.
			ValidateUtilities.CheckArgumentNull(flowSchemaGenerator, "flowSchemaGenerator");
			_flowSchemaGenerator = flowSchemaGenerator;
		}
		#endregion

		#region Methods: Private

		/// <summary>
		/// Creates the process-flow element.
		/// </summary>
		private ProcessFlowElement CreateFlowElementInstance(ProcessSchemaBaseElement schemaFlowElement) {

			ProcessFlowElement result;
			string bpmnElementName = schemaFlowElement.BpmnElementName;
			// Each code picks one builder, and the cast inside a case throws InvalidCastException
			// if the element's runtime type does not match its code. A code not listed reaches
			// default, which throws NotSupportedException with the code as its message.
			switch (bpmnElementName) {
				case "UT":
					ProcessSchemaUserTask schemaUserTask = (ProcessSchemaUserTask)schemaFlowElement;
					result = CreateUserTaskInstance(schemaUserTask);
					break;
				case "FT":
					ProcessSchemaFormulaTask schemaFormulaTask = (ProcessSchemaFormulaTask)schemaFlowElement;
					result = CreateProcessFormulaTask(schemaFormulaTask);
					break;
				case "ST":
					result = CreateProcessScriptTask(schemaFlowElement);
					break;
				case "TE":
					result = CreateTerminateEventInstance();
					break;
				case "STE":
					// The "STE" and "SE" cases return new elements without calling
					// InitializeFlowNodeProperties, unlike the builders below.
					result = new ProcessStartTimerEvent();
					break;
				case "SE":
					result = new ProcessFlowElement();
					break;
				case "ICS":
					ProcessSchemaIntermediateCatchSignalEvent schemaIntermediateCatchSignalEvent =
						(ProcessSchemaIntermediateCatchSignalEvent)schemaFlowElement;
					result = CreateIntermediateCatchSignalInstance(schemaIntermediateCatchSignalEvent);
					break;
				case "ITS":
					ProcessSchemaIntermediateThrowSignalEvent schemaIntermediateThrowSignalEvent =
						(ProcessSchemaIntermediateThrowSignalEvent)schemaFlowElement;
					result = CreateIntermediateThrowSignalInstance(schemaIntermediateThrowSignalEvent);
					break;
				case "SS":
					result = CreateStartSignalInstance();
					break;
				case "SP":
					ProcessSchemaSubProcess schemaSubProcess = (ProcessSchemaSubProcess)schemaFlowElement;
					result = CreateSubProcessInstance(schemaSubProcess);
					break;
				case "ICT":
					ProcessSchemaIntermediateCatchTimerEvent schemaIntermediateCatchTimerEvent
						= (ProcessSchemaIntermediateCatchTimerEvent)schemaFlowElement;
					result = CreateIntermediateCatchTimerInstance(schemaIntermediateCatchTimerEvent);
					break;
				default:
					throw new NotSupportedException(bpmnElementName);
			}
			return result;
		}

		private ProcessFlowElement CreateIntermediateCatchTimerInstance(ProcessSchemaIntermediateCatchTimerEvent
				intermediateCatchTimerSchema) {
			// This timer event is the only element here built with the UserConnection passed to
			// its constructor.
			var intermediateCatchTimerEvent = new ProcessIntermediateCatchTimerEvent(UserConnection);
			InitializeFlowNodeProperties(intermediateCatchTimerEvent, intermediateCatchTimerSchema);
			return intermediateCatchTimerEvent;
		}

		private ProcessFlowElement CreateIntermediateThrowSignalInstance(
				ProcessSchemaIntermediateThrowSignalEvent schemaIntermediateThrowSignalEvent) {
			// Obtained from ClassFactory rather than constructed directly. The schema's Message is
			// copied before the shared node properties are applied.
			var intermediateThrowEvent = ClassFactory.Get<ProcessThrowSignalEvent>();
			intermediateThrowEvent.Message = schemaIntermediateThrowSignalEvent.Message;
			InitializeFlowNodeProperties(intermediateThrowEvent, schemaIntermediateThrowSignalEvent);
			return intermediateThrowEvent;
		}

		/// <summary>
		/// Returns an instance of the <see cref="ProcessFormulaScriptTask"/> class.
		/// </summary>
		protected ProcessFlowElement CreateProcessFormulaTask(ProcessSchemaFormulaTask schemaFormulaTask) {
			// The meta path serves twice: to look up the parameter's value type now, and later as
			// the target the task writes its result to. The lookup chain dereferences the returned
			// parameter directly, so an unknown path fails here.
			string resultParameterMetaPath = schemaFormulaTask.ResultParameterMetaPath;
			var resultParameterValueType = _flowSchemaGenerator.GetProcessSchemaParameter(resultParameterMetaPath)
				.DataValueType.ValueType;
			ProcessSchemaParameterCollection schemaParameters = schemaFormulaTask.ForceGetParameters();
			// The reader is keyed by this process's UId and the task's UId, and reads values
			// through the process's parameter value provider.
			var formulaScriptTask = new ProcessFormulaScriptTask(
				new ProcessParametersDataReader(Process.UId, schemaFormulaTask.UId, schemaParameters,
					Process.ParameterValueProvider, false), resultParameterMetaPath, resultParameterValueType);
			InitializeFlowNodeProperties(formulaScriptTask, schemaFormulaTask);
			return formulaScriptTask;
		}

		/// <summary>
		/// Returns an instance of the <see cref="ProcessScriptTask"/> class.
		/// </summary>
		protected ProcessFlowElement CreateProcessScriptTask(ProcessSchemaBaseElement schemaFlowElement) {
			ProcessScriptTask processScriptTask = new ProcessScriptTask();
			// An "ST" element must be a ProcessSchemaFlowNode; otherwise this cast throws.
			InitializeFlowNodeProperties(processScriptTask, (ProcessSchemaFlowNode)schemaFlowElement);
			return processScriptTask;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Creates an item of the process.
		/// </summary>
		/// <param name="schemaElement">Process schema element.</param>
		public override ProcessFlowElement CreateProcessElement(BaseProcessSchemaElement schemaElement) {
			// The argument must be a ProcessSchemaBaseElement; any other BaseProcessSchemaElement
			// fails on this cast before dispatch.
			return CreateFlowElementInstance((ProcessSchemaBaseElement)schemaElement);
		}
		#endregion

		#region Fields: Private
		private readonly IFlowSchemaGenerator _flowSchemaGenerator;
		#endregion
	}
}
