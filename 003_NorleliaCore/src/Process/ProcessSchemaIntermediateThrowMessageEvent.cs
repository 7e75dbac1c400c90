/*
 * Defines the intermediate event that sends a message, derived from the throw event. Each of its
 * three constructors runs the base constructor first and then sets the BPMN element name to "ITM".
 * Clone builds a new instance through the copy constructor, keeping that name on the copy.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaIntermediateThrowMessageEvent

	/// <summary>
	/// Intermediate event that sends a message.
	/// </summary>
	public class ProcessSchemaIntermediateThrowMessageEvent : ProcessSchemaThrowEvent
	{

		#region Methods: Private

		private void Initialize() {
			BpmnElementName = "ITM";
		}

		#endregion

		#region Constructors: Public

		public ProcessSchemaIntermediateThrowMessageEvent() {
			Initialize();
		}

		public ProcessSchemaIntermediateThrowMessageEvent(ProcessSchema processSchema) : base(processSchema) {
			Initialize();
		}

		/// <summary>
		/// Because the name is set after the base copy, it is "ITM" whatever the base copy sets.
		/// </summary>
		public ProcessSchemaIntermediateThrowMessageEvent(ProcessSchemaIntermediateThrowMessageEvent source) : base(source) {
			Initialize();
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new ProcessSchemaIntermediateThrowMessageEvent(this);
		}

		#endregion

	}

	#endregion

}
