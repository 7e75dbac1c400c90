/*
 * Turns schema elements into runnable process elements. A terminate event gets the base factory's
 * terminate instance, and a CampaignSchemaElement builds its own element using the factory's user
 * connection. Any other element type raises NotSupportedException naming the actual type.
 */
using System;
using Norlelia.Core.Process;

namespace Norlelia.Core.Campaign
{
	internal class CampaignProcessElementFactory: BaseProcessElementFactory
	{
		
		#region Constructors: Public

		public CampaignProcessElementFactory(ProcessComponentSet process)
			:base(process)
		{}
		
		#endregion

		#region Methods: Public 
		
		/// <summary>
		/// Создает экземпляр элемента процесса для указанного элемента схемы
		/// </summary>
		public override ProcessFlowElement CreateProcessElement(BaseProcessSchemaElement schemaElement) {
			if (schemaElement is ProcessSchemaTerminateEvent) {
				return CreateTerminateEventInstance();
			}
			if (!(schemaElement is CampaignSchemaElement campaignSchemaElement)) {
				throw new NotSupportedException($"Schema element should be an instance of "+
																		$"{nameof(CampaignSchemaElement)}. Current type is {schemaElement.GetType()}");
			}
			return campaignSchemaElement.CreateProcessFlowElement(UserConnection);
		}

		#endregion

	}
}
