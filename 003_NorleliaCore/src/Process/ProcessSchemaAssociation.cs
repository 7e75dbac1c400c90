namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaAssociation

	/// <summary>
	/// Association of an artifact (an annotation) with an element of the diagram.
	/// </summary>
	public class ProcessSchemaAssociation : ProcessSchemaArtifact
	{

		#region Properties: Public

		/// <summary>
		/// Identifier of the source element.
		/// </summary>
		public Guid SourceRefUId { get; set; }

		/// <summary>
		/// Identifier of the target element.
		/// </summary>
		public Guid TargetRefUId { get; set; }

		/// <summary>
		/// Direction of the association.
		/// </summary>
		public ProcessSchemaAssociationDirection Direction { get; set; }

		#endregion

		#region Constructors: Public

		public ProcessSchemaAssociation() { }

		public ProcessSchemaAssociation(ProcessSchema processSchema) : base(processSchema) { }

		public ProcessSchemaAssociation(ProcessSchemaAssociation source) : base(source) {
			SourceRefUId = source.SourceRefUId;
			TargetRefUId = source.TargetRefUId;
			Direction = source.Direction;
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new ProcessSchemaAssociation(this);
		}

		#endregion

	}

	#endregion

}
