/*
 * Flow node whose IsToken override always returns true; it otherwise adds nothing to the base flow
 * node.
 */
namespace Norlelia.Core.Process
{
	using Norlelia.Common;

	#region Class: ProcessSchemaToken

	public class ProcessSchemaToken : ProcessSchemaFlowNode
	{
		#region Constructors: Public

		public ProcessSchemaToken() {
		}

		public ProcessSchemaToken(ProcessSchema processSchema) : base(processSchema) {
		}

		#endregion

		#region Properties: Public

		public override bool IsToken {
			get {
				return true;
			}
		}

		#endregion

	}

	#endregion
}
