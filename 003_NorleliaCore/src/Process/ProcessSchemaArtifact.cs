namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaArtifact

	/// <summary>
	/// Artifact of the diagram: it does not take part in the flow.
	/// </summary>
	public class ProcessSchemaArtifact : ProcessSchemaBaseElement
	{

		#region Constructors: Public

		public ProcessSchemaArtifact() { }

		public ProcessSchemaArtifact(ProcessSchema processSchema) : base(processSchema) { }

		public ProcessSchemaArtifact(ProcessSchemaArtifact source) : base(source) { }

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new ProcessSchemaArtifact(this);
		}

		#endregion

	}

	#endregion

}
