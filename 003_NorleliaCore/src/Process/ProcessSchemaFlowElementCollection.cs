/*
 * Holds the flow elements of one container. As each element is inserted, it stamps that element
 * with the container's identifier, except for sequence flows and elements held directly by the
 * process schema. The copy constructor clones every source element and adds it through that same
 * insertion path.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;

	#endregion

	#region Class: ProcessSchemaFlowElementCollection

	/// <summary>
	/// Flow elements of a container (the process or a sub-process).
	/// </summary>
	public class ProcessSchemaFlowElementCollection : ProcessSchemaFactoryMetaItemCollection<ProcessSchemaFlowElement>
	{

		#region Constructors: Public

		public ProcessSchemaFlowElementCollection() { }

		public ProcessSchemaFlowElementCollection(IProcessSchemaFlowElementsContainer container) {
			Container = container;
		}

		/// <summary>
		/// Container and ParentMetaSchema are set before the loop, so each insertion of a clone
		/// already sees them.
		/// </summary>
		public ProcessSchemaFlowElementCollection(ProcessSchemaFlowElementCollection source) {
			Container = source.Container;
			ParentMetaSchema = source.ParentMetaSchema;
			foreach (ProcessSchemaFlowElement element in source) {
				Add((ProcessSchemaFlowElement)element.Clone());
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Container the elements lie in.
		/// </summary>
		public IProcessSchemaFlowElementsContainer Container { get; private set; }

		#endregion

		#region Methods: Protected

		protected override void InsertItem(int index, ProcessSchemaFlowElement item) {
			// With no container, nothing is stamped and the item's ContainerUId is left as it was.
			if (Container != null && !(Container is ProcessSchema) && !item.IsSequenceFlow) {
				item.ContainerUId = Container.UId;
			}
			base.InsertItem(index, item);
		}

		#endregion

	}

	#endregion

}
