/*
 * Defines the event sub-process element of a process schema. Each of its three constructors runs
 * the base constructor first and then sets the BPMN element name to "ESP". Clone goes through the
 * copy constructor, so a clone carries the same name.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaEventSubProcess

	/// <summary>
	/// Event sub-process: runs when its start event fires while the process runs.
	/// </summary>
	public class ProcessSchemaEventSubProcess : ProcessSchemaSubProcess
	{

		#region Methods: Private

		private void Initialize() {
			BpmnElementName = "ESP";
		}

		#endregion

		#region Constructors: Public

		public ProcessSchemaEventSubProcess() {
			Initialize();
		}

		public ProcessSchemaEventSubProcess(ProcessSchema processSchema) : base(processSchema) {
			Initialize();
		}

		/// <summary>
		/// Initialize runs after the base copy, so the copy's element name comes from this class
		/// whatever the base copy sets.
		/// </summary>
		public ProcessSchemaEventSubProcess(ProcessSchemaEventSubProcess source) : base(source) {
			Initialize();
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new ProcessSchemaEventSubProcess(this);
		}

		#endregion

	}

	#endregion

}
