/*
 * Holds the artifacts of one container. The container is set only by a constructor and has a
 * private setter, so it stays fixed for the collection's life; it is null when the collection is
 * built with no arguments.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;

	#endregion

	#region Class: ProcessSchemaArtifactCollection

	/// <summary>
	/// Artifacts of a container (the process or a sub-process).
	/// </summary>
	public class ProcessSchemaArtifactCollection : ProcessSchemaFactoryMetaItemCollection<ProcessSchemaArtifact>
	{

		#region Constructors: Public

		public ProcessSchemaArtifactCollection() { }

		public ProcessSchemaArtifactCollection(IProcessSchemaFlowElementsContainer container) {
			Container = container;
		}

		public ProcessSchemaArtifactCollection(ProcessSchemaArtifactCollection source) {
			Container = source.Container;
			ParentMetaSchema = source.ParentMetaSchema;
			// Each artifact is copied through its virtual Clone, so an association stays an
			// association. The container and parent schema are shared with the source, not copied.
			foreach (ProcessSchemaArtifact artifact in source) {
				Add((ProcessSchemaArtifact)artifact.Clone());
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Container the artifacts lie in.
		/// </summary>
		public IProcessSchemaFlowElementsContainer Container { get; private set; }

		#endregion

	}

	#endregion

}
