/*
 * Serves as the base type for gateways and adds no state to the flow node. Its constructors only
 * pass through to the base, and Clone returns a ProcessSchemaGateway built by the copy
 * constructor.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaGateway

	/// <summary>
	/// Gateway that splits or joins the branches of the process.
	/// </summary>
	public class ProcessSchemaGateway : ProcessSchemaFlowNode
	{

		#region Constructors: Public

		public ProcessSchemaGateway() { }

		public ProcessSchemaGateway(ProcessSchema processSchema) : base(processSchema) { }

		public ProcessSchemaGateway(ProcessSchemaGateway source) : base(source) { }

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new ProcessSchemaGateway(this);
		}

		#endregion

	}

	#endregion

}
