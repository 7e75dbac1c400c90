/*
 * Defines the intermediate event at which the process waits for a timer. Each of its three
 * constructors runs the base constructor first and then sets the BPMN element name to "ICT". Clone
 * builds a new instance through the copy constructor, so the name and the base state come along.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaIntermediateCatchTimerEvent

	/// <summary>
	/// Intermediate event: the process waits here until the timer fires.
	/// </summary>
	public class ProcessSchemaIntermediateCatchTimerEvent : ProcessSchemaIntermediateCatchEvent
	{

		#region Methods: Private

		private void Initialize() {
			BpmnElementName = "ICT";
		}

		#endregion

		#region Constructors: Public

		public ProcessSchemaIntermediateCatchTimerEvent() {
			Initialize();
		}

		public ProcessSchemaIntermediateCatchTimerEvent(ProcessSchema processSchema) : base(processSchema) {
			Initialize();
		}

		/// <summary>
		/// Initialize follows the base copy, so the copy's name is always "ICT".
		/// </summary>
		public ProcessSchemaIntermediateCatchTimerEvent(ProcessSchemaIntermediateCatchTimerEvent source) : base(source) {
			Initialize();
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new ProcessSchemaIntermediateCatchTimerEvent(this);
		}

		#endregion

	}

	#endregion

}
