/*
 * Defines the intermediate event that waits for a message. Each of its three constructors runs the
 * base constructor first and then sets the BPMN element name to "ICM". Clone goes through the copy
 * constructor, so a clone keeps both that name and what the base copy constructors copy.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaIntermediateCatchMessageEvent

	/// <summary>
	/// Intermediate event waiting for a message.
	/// </summary>
	public class ProcessSchemaIntermediateCatchMessageEvent : ProcessSchemaIntermediateCatchEvent
	{

		#region Methods: Private

		private void Initialize() {
			BpmnElementName = "ICM";
		}

		#endregion

		#region Constructors: Public

		public ProcessSchemaIntermediateCatchMessageEvent() {
			Initialize();
		}

		public ProcessSchemaIntermediateCatchMessageEvent(ProcessSchema processSchema) : base(processSchema) {
			Initialize();
		}

		/// <summary>
		/// The name is set after the base copy, so it stays "ICM" whatever the base copy sets.
		/// </summary>
		public ProcessSchemaIntermediateCatchMessageEvent(ProcessSchemaIntermediateCatchMessageEvent source) : base(source) {
			Initialize();
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new ProcessSchemaIntermediateCatchMessageEvent(this);
		}

		#endregion

	}

	#endregion

}
