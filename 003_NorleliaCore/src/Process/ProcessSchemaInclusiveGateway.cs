/*
 * Defines the inclusive gateway, a decisional gateway. Each of its three constructors runs the
 * base constructor first and then sets the BPMN element name to "IG". Clone goes through the copy
 * constructor, so every copy keeps that name.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaInclusiveGateway

	/// <summary>
	/// Inclusive gateway: every branch whose condition holds is taken.
	/// </summary>
	public class ProcessSchemaInclusiveGateway : ProcessSchemaDecisionalGateway
	{

		#region Methods: Private

		private void Initialize() {
			BpmnElementName = "IG";
		}

		#endregion

		#region Constructors: Public

		public ProcessSchemaInclusiveGateway() {
			Initialize();
		}

		public ProcessSchemaInclusiveGateway(ProcessSchema processSchema) : base(processSchema) {
			Initialize();
		}

		/// <summary>
		/// Initialize follows the base copy, so the name "IG" is set last.
		/// </summary>
		public ProcessSchemaInclusiveGateway(ProcessSchemaInclusiveGateway source) : base(source) {
			Initialize();
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new ProcessSchemaInclusiveGateway(this);
		}

		#endregion

	}

	#endregion

}
