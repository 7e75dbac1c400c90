/*
 * Marks a sequence flow as the default one of its source. The empty constructor sets the default
 * flow type itself, and the schema constructor hands it to the base.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaDefaultFlow

	/// <summary>
	/// Default flow: taken when no conditional flow of its source is.
	/// </summary>
	public class ProcessSchemaDefaultFlow : ProcessSchemaSequenceFlow
	{

		#region Constructors: Public

		public ProcessSchemaDefaultFlow() {
			FlowType = ProcessSchemaEditSequenceFlowType.Default;
		}

		public ProcessSchemaDefaultFlow(ProcessSchema processSchema)
			: base(processSchema, ProcessSchemaEditSequenceFlowType.Default) { }

		public ProcessSchemaDefaultFlow(ProcessSchemaDefaultFlow source) : base(source) { }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Clone keeps the concrete type, so a copied default flow does not become an ordinary one.
		/// </summary>
		public override object Clone() {
			return new ProcessSchemaDefaultFlow(this);
		}

		#endregion

	}

	#endregion

}
