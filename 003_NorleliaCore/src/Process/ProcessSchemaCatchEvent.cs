/*
 * Marks a flow node as an event the process waits for. It adds no data of its own, so a copy holds
 * only what the base event copies.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaCatchEvent

	/// <summary>
	/// Event that the process waits for.
	/// </summary>
	public class ProcessSchemaCatchEvent : ProcessSchemaEvent
	{

		#region Constructors: Public

		public ProcessSchemaCatchEvent() { }

		public ProcessSchemaCatchEvent(ProcessSchema processSchema) : base(processSchema) { }

		public ProcessSchemaCatchEvent(ProcessSchemaCatchEvent source) : base(source) { }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Clone returns this concrete type, so a copied catch event does not become a plain event.
		/// </summary>
		public override object Clone() {
			return new ProcessSchemaCatchEvent(this);
		}

		#endregion

	}

	#endregion

}
