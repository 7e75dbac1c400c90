/*
 * Describes an end event, where a branch of the process ends. Each constructor, including the
 * copying one, finishes by setting the element name to "EE", so clones and new events carry the
 * same name.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaEndEvent

	/// <summary>
	/// End event: the branch of the process ends here.
	/// </summary>
	public class ProcessSchemaEndEvent : ProcessSchemaThrowEvent
	{

		#region Methods: Private

		private void Initialize() {
			BpmnElementName = "EE";
		}

		#endregion

		#region Constructors: Public

		public ProcessSchemaEndEvent() {
			Initialize();
		}

		public ProcessSchemaEndEvent(ProcessSchema processSchema) : base(processSchema) {
			Initialize();
		}

		public ProcessSchemaEndEvent(ProcessSchemaEndEvent source) : base(source) {
			Initialize();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Clone returns an end event, so the copy keeps this element name.
		/// </summary>
		public override object Clone() {
			return new ProcessSchemaEndEvent(this);
		}

		#endregion

	}

	#endregion

}
