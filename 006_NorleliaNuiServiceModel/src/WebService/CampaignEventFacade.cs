/*
 * Routes campaign actions from the web service to the campaign executor and the schema designer,
 * creating a new designer or fetching the executor for the given UserConnection on every call.
 * Validation clears the schema's previous results before the executor checks it. Both start
 * methods validate first and start only when that check passes. Validation from designer data
 * builds a schema from the request and copies the outcome into the response. Stop, finalize and
 * delete go straight to the executor without validating.
 */
using System;
using Norlelia.Core;
using Norlelia.Core.Campaign;
using Norlelia.Nui.ServiceModel.DataContract;

namespace Norlelia.Nui.ServiceModel.WebService
{
	#region Class: CampaignEventFacade

	public static class CampaignEventFacade
	{
		#region Methods: Private

		/// <summary>
		/// Sets IsValid from IsSchemaValid(false). ErrorInfo is assigned only when the error
		/// message has visible text; otherwise the response keeps whatever ErrorInfo it already
		/// had. WarningInfo is always replaced, even when the warning message is empty.
		/// </summary>
		private static void FillValidationResponse(CampaignSchema schema, CampaignValidationResponse response) {
			response.IsValid = schema.IsSchemaValid(false);
			if (!string.IsNullOrWhiteSpace(schema.ErrorValidationMessage)) {
				response.ErrorInfo = new Core.ServiceModelContract.ErrorInfo {
					Message = schema.ErrorValidationMessage
				};
			}
			response.WarningInfo = new WarningInfo {
				Message = schema.WarningValidationMessage
			};
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Сохранение схемы кампании.
		/// </summary>
		public static void Save(UserConnection userConnection, ContractCampaignSchema schema, BaseProcessSchemaResponse response) {
			var schemaProvider = new CampaignSchemaDesigner(userConnection);
			schemaProvider.Save(schema, response);
		}

		/// <summary>
		/// Валидация схемы кампании.
		/// </summary>
		public static void Validate(UserConnection userConnection, CampaignSchema campaignSchema) {
			// Clearing first means the executor's check starts from an empty result list instead
			// of adding to results from an earlier run.
			campaignSchema.ValidationResults.Clear();
			CampaignEventExecutorFacade.Instance(userConnection).Validate(campaignSchema);
		}

		/// <summary>
		/// Валидация схемы кампании по данным конструктора.
		/// </summary>
		public static void Validate(UserConnection userConnection, CampaignValidateRequest schema,
				CampaignValidationResponse response) {
			var designer = new CampaignSchemaDesigner(userConnection);
			// The schema is built from the request data under a newly generated UId rather than
			// looked up by the request's UId.
			CampaignSchema campaignSchema = designer.GetCampaignSchemaByMetaData(schema);
			campaignSchema.ValidationResults.Clear();
			CampaignEventExecutorFacade.Instance(userConnection).Validate(campaignSchema);
			FillValidationResponse(campaignSchema, response);
		}

		/// <summary>
		/// Запуск выполнения кампании.
		/// </summary>
		public static void Start(UserConnection userConnection, CampaignSchema campaignSchema) {
			// An invalid schema is not started and no exception is raised; the only trace is the
			// validation results left on the schema. StartWithWarnings differs only by passing
			// true to IsSchemaValid.
			Validate(userConnection, campaignSchema);
			if (campaignSchema.IsSchemaValid(false)) {
				CampaignEventExecutorFacade.Instance(userConnection).Start(campaignSchema);
			}
		}

		/// <summary>
		/// Запуск выполнения кампании с сообщением об ошибках.
		/// </summary>
		public static void StartWithWarnings(UserConnection userConnection, CampaignSchema campaignSchema) {
			Validate(userConnection, campaignSchema);
			if (campaignSchema.IsSchemaValid(true)) {
				CampaignEventExecutorFacade.Instance(userConnection).Start(campaignSchema);
			}
		}

		/// <summary>
		/// Остановка активной кампании.
		/// </summary>
		public static void Finalize(UserConnection userConnection, CampaignSchema campaignSchema) {
			CampaignEventExecutorFacade.Instance(userConnection).Finalize(campaignSchema);
		}

		/// <summary>
		/// Останов выполнения кампании.
		/// </summary>
		public static void Stop(UserConnection userConnection, CampaignSchema campaignSchema) {
			CampaignEventExecutorFacade.Instance(userConnection).Stop(campaignSchema);
		}

		/// <summary>
		/// Удаление кампании.
		/// </summary>
		public static void Delete(UserConnection userConnection, CampaignSchema campaignSchema) {
			CampaignEventExecutorFacade.Instance(userConnection).Delete(campaignSchema);
		}

		/// <summary>
		/// Копирование схемы кампании.
		/// </summary>
		public static void Copy(UserConnection userConnection, Guid campaignId, Guid campaignSchemaUid) {
			var schemaProvider = new CampaignSchemaDesigner(userConnection);
			schemaProvider.CopySchema(campaignId, campaignSchemaUid);
		}

		#endregion

	}

	#endregion
}
