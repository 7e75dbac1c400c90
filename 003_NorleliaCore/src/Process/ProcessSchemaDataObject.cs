/*
 * Describes a data object node that carries parameters through its base. Every constructor,
 * including the copying one, ends by setting the element name to "DO".
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaDataObject

	/// <summary>
	/// Data object of the diagram.
	/// </summary>
	public class ProcessSchemaDataObject : ProcessSchemaParametrizedFlowNode
	{

		#region Methods: Private

		private void Initialize() {
			BpmnElementName = "DO";
		}

		#endregion

		#region Constructors: Public

		public ProcessSchemaDataObject() {
			Initialize();
		}

		public ProcessSchemaDataObject(ProcessSchema processSchema) : base(processSchema) {
			Initialize();
		}

		/// <summary>
		/// Initialize runs after the base copy, so the clone's element name is "DO" whatever the
		/// source held.
		/// </summary>
		public ProcessSchemaDataObject(ProcessSchemaDataObject source) : base(source) {
			Initialize();
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new ProcessSchemaDataObject(this);
		}

		#endregion

	}

	#endregion

}
