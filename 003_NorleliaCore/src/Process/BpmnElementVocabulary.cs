namespace Norlelia.Core.Process {

	using System;
	using System.Collections.Generic;

	#region Class: BpmnElementVocabulary

	/// <summary>
	/// Vocabulary of process element intro types.
	/// </summary>
	public static class BpmnElementVocabulary
	{
		#region Constants: Public

		/// <summary>
		/// Collaboration intro type.
		/// </summary>
		public const string CollaborationDiagramName = "CB";

		/// <summary>
		/// Empty start event intro type.
		/// </summary>
		public const string StartEventName = "SE";

		/// <summary>
		/// Message start event intro type.
		/// </summary>
		public const string StartMessageName = "SM";

		/// <summary>
		/// Signal start event intro type.
		/// </summary>
		public const string StartSignalName = "SS";

		/// <summary>
		/// Date and (or) time start event intro type.
		/// </summary>
		public const string StartTimerEventName = "STE";

		/// <summary>
		/// Terminate end event intro type.
		/// </summary>
		public const string TerminateEventName = "TE";

		/// <summary>
		/// User task intro type.
		/// </summary>
		public const string UserTaskName = "UT";

		/// <summary>
		/// Script task intro type.
		/// </summary>
		public const string ScriptTaskName = "ST";

		/// <summary>
		/// Formula task intro type.
		/// </summary>
		public const string FormulaTaskName = "FT";

		/// <summary>
		/// Sequence flow intro type.
		/// </summary>
		public const string SequenceFlowName = "SF";

		/// <summary>
		/// Conditional sequence flow intro type.
		/// </summary>
		public const string ConditionalSequenceFlowName = "CSF";

		/// <summary>
		/// Parallel gateway intro type.
		/// </summary>
		public const string ParallelGatewayName = "PG";

		/// <summary>
		/// Exclusive <see cref="BaseElementVocabulary.GatewayKeyName" /> intro type.
		/// </summary>
		public const string ExclusiveGatewayName = "EG";

		/// <summary>
		/// Inclusive <see cref="BaseElementVocabulary.GatewayKeyName" /> intro type.
		/// </summary>
		public const string InclusiveGatewayName = "IG";

		/// <summary>
		/// Intermediate event catching signal intro type.
		/// </summary>
		public const string IntermediateCatchSignalName = "ICS";

		/// <summary>
		/// Intermediate event throwing signal intro type.
		/// </summary>
		public const string IntermediateThrowSignalName = "ITS";

		/// <summary>
		/// Intermediate event catching message intro type.
		/// </summary>
		public const string IntermediateCatchMessageName = "ICM";

		/// <summary>
		/// Intermediate event throwing message intro type.
		/// </summary>
		public const string IntermediateThrowMessageName = "ITM";

		/// <summary>
		/// Sub-process intro type.
		/// </summary>
		public const string SubProcessName = "SP";

		/// <summary>
		/// Event sub-process intro type.
		/// </summary>
		public const string EventSubProcessName = "ESP";

		/// <summary>
		/// Intermediate event catching time interval intro type.
		/// </summary>
		public const string IntermediateCatchTimerEventName = "ICT";

		/// <summary>
		/// Event based <see cref="BaseElementVocabulary.GatewayKeyName" /> intro type.
		/// </summary>
		public const string EventBasedGatewayName = "EBG";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Only these short codes are handed to the task service; any element name not listed,
		/// including null, returns false.
		/// </summary>
		private static readonly HashSet<string> _bpmnElementNamesExecutedByTaskService =
			new HashSet<string> {
				TerminateEventName,
				UserTaskName,
				ScriptTaskName,
				FormulaTaskName,
				SubProcessName,
				IntermediateCatchSignalName,
				IntermediateThrowSignalName,
				IntermediateCatchTimerEventName
			};

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns boolean value indicating if the element is executed by task service.
		/// </summary>
		/// <param name="flowElement">The flow element</param>
		public static bool GetShouldProcessByTaskService(FlowElement flowElement)
		{
			// flowElement must not be null, because its name is read before the lookup.
			return _bpmnElementNamesExecutedByTaskService.Contains(flowElement.BpmnElementName);
		}

		#endregion

	}

	#endregion
}
