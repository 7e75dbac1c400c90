/*
 * Marks a flow as a data flow between an element and a data object. The empty constructor and the
 * schema constructor both set the data flow type; the schema constructor does it by passing the
 * type to the base.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;

	#endregion

	#region Class: ProcessSchemaDataAssociation

	/// <summary>
	/// Data flow between an element and a data object of the diagram.
	/// </summary>
	public class ProcessSchemaDataAssociation : ProcessSchemaSequenceFlow
	{

		#region Constructors: Public

		public ProcessSchemaDataAssociation() {
			FlowType = ProcessSchemaEditSequenceFlowType.Data;
		}

		public ProcessSchemaDataAssociation(ProcessSchema processSchema)
				: base(processSchema, ProcessSchemaEditSequenceFlowType.Data) { }

		public ProcessSchemaDataAssociation(ProcessSchemaDataAssociation source) : base(source) { }

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new ProcessSchemaDataAssociation(this);
		}

		#endregion

	}

	#endregion

}
