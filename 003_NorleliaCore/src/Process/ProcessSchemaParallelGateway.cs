/*
 * Parallel gateway element whose only behaviour of its own is the BPMN element name "PG". Each
 * constructor, including the copying one, sets that name through Initialize. Clone goes through
 * the copy constructor, so the copy keeps the name, and everything else comes from
 * ProcessSchemaGateway.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaParallelGateway

	/// <summary>
	/// Parallel gateway: all branches are taken, and joined when all have arrived.
	/// </summary>
	public class ProcessSchemaParallelGateway : ProcessSchemaGateway
	{

		#region Methods: Private

		private void Initialize() {
			BpmnElementName = "PG";
		}

		#endregion

		#region Constructors: Public

		public ProcessSchemaParallelGateway() {
			Initialize();
		}

		public ProcessSchemaParallelGateway(ProcessSchema processSchema) : base(processSchema) {
			Initialize();
		}

		public ProcessSchemaParallelGateway(ProcessSchemaParallelGateway source) : base(source) {
			Initialize();
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new ProcessSchemaParallelGateway(this);
		}

		#endregion

	}

	#endregion

}
