namespace Norlelia.Core.Campaign
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Core.Process;

	#endregion

	#region Class: FlowElementCollection

	/// <summary>
	/// Elements of a campaign schema or of a container in it.
	/// </summary>
	public class FlowElementCollection : BaseProcessSchemaFactoryMetaItemCollection<CampaignSchemaElement>
	{

		#region Constructors: Public

		public FlowElementCollection(IFlowElementsContainer container) {
			Container = container;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Container the elements lie in.
		/// </summary>
		public IFlowElementsContainer Container { get; private set; }

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns a copy of the collection for another container: every element is cloned, and
		/// the links between the copies follow the links between the originals.
		/// </summary>
		public FlowElementCollection Copy(IFlowElementsContainer container) {
			var copy = new FlowElementCollection(container) {
				ParentMetaSchema = container as MetaSchema
			};
			var copies = new Dictionary<Guid, CampaignSchemaElement>();
			foreach (CampaignSchemaElement element in this) {
				var elementCopy = (CampaignSchemaElement)element.Clone();
				elementCopy.ParentMetaSchema = copy.ParentMetaSchema;
				copies[element.UId] = elementCopy;
				copy.Add(elementCopy);
			}
			foreach (CampaignSchemaElement element in this) {
				CampaignSchemaElement elementCopy = copies[element.UId];
				foreach (CampaignSchemaElement incoming in element.Incomings) {
					if (copies.TryGetValue(incoming.UId, out CampaignSchemaElement incomingCopy)) {
						elementCopy.Incomings.Add(incomingCopy);
					}
				}
				foreach (CampaignSchemaElement outgoing in element.Outgoings) {
					if (copies.TryGetValue(outgoing.UId, out CampaignSchemaElement outgoingCopy)) {
						elementCopy.Outgoings.Add(outgoingCopy);
					}
				}
			}
			return copy;
		}

		#endregion

		#region Methods: Protected

		protected override void InsertItem(int index, CampaignSchemaElement item) {
			if (ParentMetaSchema != null && item.ParentMetaSchema == null) {
				item.ParentMetaSchema = ParentMetaSchema;
			}
			if (Container != null && !(Container is CampaignSchema)) {
				item.ContainerUId = Container.UId;
			}
			base.InsertItem(index, item);
		}

		#endregion

	}

	#endregion

}
