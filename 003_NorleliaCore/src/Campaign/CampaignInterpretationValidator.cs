using System.Collections.Generic;
using Norlelia.Core.Process;

namespace Norlelia.Core.Campaign
{
	internal sealed class CampaignInterpretationValidator : BaseInterpretationValidator<CampaignSchema>
	{
		public CampaignInterpretationValidator(UserConnection userConnection)
			: base(userConnection) {
		}

		/// <summary>
		/// Возвращает правила проверки схемы кампании (пустой список).
		/// </summary>
		/// <param name="processSchema">Проверяемая схема процесса.</param>
		protected override List<IProcessSchemaValidationRule> GetDefaultValidationRules(CampaignSchema processSchema) {
			// Campaign schemas are checked against no rules, so any campaign schema passes.
			return new List<IProcessSchemaValidationRule>();
		}
	}
}
