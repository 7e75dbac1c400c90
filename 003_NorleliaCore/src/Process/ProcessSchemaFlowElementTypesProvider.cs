namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Core.Configuration;

	#endregion

	#region Class: ProcessSchemaFlowElementTypesProvider

	/// <summary>
	/// Lists the types of the flow elements a mixed collection of the designer may hold.
	/// </summary>
	public class ProcessSchemaFlowElementTypesProvider
	{

		#region Methods: Public

		/// <summary>
		/// Adds the flow element types of the process schema to <paramref name="itemTypes"/>.
		/// </summary>
		public static void GetMixedCollectionItemTypes(SysWorkspace workspace, ICollection<Type> itemTypes) {
			itemTypes.Add(typeof(ProcessSchemaStartEvent));
			itemTypes.Add(typeof(ProcessSchemaStartSignalEvent));
			itemTypes.Add(typeof(ProcessSchemaTerminateEvent));
			itemTypes.Add(typeof(ProcessSchemaUserTask));
			itemTypes.Add(typeof(ProcessSchemaScriptTask));
			itemTypes.Add(typeof(ProcessSchemaFormulaTask));
			itemTypes.Add(typeof(ProcessSchemaSubProcess));
			itemTypes.Add(typeof(ProcessSchemaExclusiveGateway));
			itemTypes.Add(typeof(ProcessSchemaInclusiveGateway));
			itemTypes.Add(typeof(ProcessSchemaParallelGateway));
			itemTypes.Add(typeof(ProcessSchemaIntermediateCatchSignalEvent));
			itemTypes.Add(typeof(ProcessSchemaIntermediateThrowSignalEvent));
			itemTypes.Add(typeof(ProcessSchemaIntermediateCatchTimerEvent));
			itemTypes.Add(typeof(ProcessSchemaSequenceFlow));
			itemTypes.Add(typeof(ProcessSchemaConditionalFlow));
		}

		#endregion

	}

	#endregion

}
