/*
 * Serves as the base of intermediate catch events and adds nothing to the catch event. Its
 * constructors only pass through to the base and set no BPMN element name. The message and timer
 * subclasses set that name after this base constructor has run.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaIntermediateCatchEvent

	/// <summary>
	/// Intermediate event the process waits for.
	/// </summary>
	public class ProcessSchemaIntermediateCatchEvent : ProcessSchemaCatchEvent
	{

		#region Constructors: Public

		public ProcessSchemaIntermediateCatchEvent() { }

		public ProcessSchemaIntermediateCatchEvent(ProcessSchema processSchema) : base(processSchema) { }

		public ProcessSchemaIntermediateCatchEvent(ProcessSchemaIntermediateCatchEvent source) : base(source) { }

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new ProcessSchemaIntermediateCatchEvent(this);
		}

		#endregion

	}

	#endregion

}
