/*
 * Defines the exclusive gateway, a decisional gateway. Each of its three constructors runs the
 * base constructor first and then sets the BPMN element name to "EG". Clone builds a new instance
 * through the copy constructor, so every copy is an exclusive gateway with that name.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaExclusiveGateway

	/// <summary>
	/// Exclusive gateway: the first branch whose condition holds is taken.
	/// </summary>
	public class ProcessSchemaExclusiveGateway : ProcessSchemaDecisionalGateway
	{

		#region Methods: Private

		private void Initialize() {
			BpmnElementName = "EG";
		}

		#endregion

		#region Constructors: Public

		public ProcessSchemaExclusiveGateway() {
			Initialize();
		}

		public ProcessSchemaExclusiveGateway(ProcessSchema processSchema) : base(processSchema) {
			Initialize();
		}

		public ProcessSchemaExclusiveGateway(ProcessSchemaExclusiveGateway source) : base(source) {
			Initialize();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns object to match the base signature, so callers cast the result back.
		/// </summary>
		public override object Clone() {
			return new ProcessSchemaExclusiveGateway(this);
		}

		#endregion

	}

	#endregion

}
