/*
 * Carries a process validation result and a flow schema together as one value, readable and
 * settable only within the assembly.
 */
using Norlelia.Core.Entities;

namespace Norlelia.Core.Process
{

	#region Class: FlowSchemaGeneratorResult

	public class FlowSchemaGeneratorResult {
		
		#region Properties: internal
		
		internal ProcessValidationResult ProcessValidationResult {
			get;
			set;
		}

		internal FlowSchema FlowSchema {
			get;
			set;
		}

		#endregion
		
	}

	#endregion
	
}
