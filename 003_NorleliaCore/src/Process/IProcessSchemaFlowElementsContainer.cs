namespace Norlelia.Core.Process
{
	using System;
	using Norlelia.Common;
	using System.Drawing;

	/// <summary>
	/// Represents marker interface for the process schema elements
	/// which are containers for flow and artifact elements.
	/// </summary>
	public interface IProcessSchemaFlowElementsContainer
	{
		/// <summary>
		/// Gets collection of the flow elements.
		/// </summary>
		ProcessSchemaFlowElementCollection FlowElements { get; }

		/// <summary>
		/// Gets collection of the artifact elements.
		/// </summary>
		ProcessSchemaArtifactCollection Artifacts { get; }

		/// <summary>
		/// Layout state of the container in the designer.
		/// </summary>
		bool IsExpanded {get;set;}

		Size Size { get; set; }

		string Name { get; set; }

		Guid UId { get; set; }
	}
}
