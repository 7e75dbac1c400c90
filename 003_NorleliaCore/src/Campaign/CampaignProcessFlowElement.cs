/*
 * Base class for campaign process elements; the actual work runs in SafeExecute and each run is
 * recorded. InternalExecute always reports success to the engine. An exception from SafeExecute is
 * caught, written to the "Campaign" log and stored in the log entry. The entry, with its amount,
 * dates and outcome, is then passed to the campaign execution logger. The logger, the log and the
 * resource storage are each resolved on first use.
 */
using System;
using Common.Logging;
using Norlelia.Common;
using Norlelia.Core.Configuration;
using Norlelia.Core.Factories;
using Norlelia.Core.Process;

namespace Norlelia.Core.Campaign
{
	public class CampaignProcessFlowElement : ProcessFlowElement
	{
		
		#region Properties: Private 
		
		private ICampaignExecutionLogger _campaignExecutionLogger;

		/// <summary>
		/// Resolved from ClassFactory with this element's UserConnection. If the lookup yields
		/// null, it is retried on the next access and LogElementExecution skips writing.
		/// </summary>
		private ICampaignExecutionLogger CampaignExecutionLogger =>
			_campaignExecutionLogger ?? (_campaignExecutionLogger = ClassFactory.Get<ICampaignExecutionLogger>(
				new ConstructorArgument("userConnection", UserConnection)));

		private ILog _logger;

		private ILog Logger => _logger ?? (_logger = LogManager.GetLogger("Campaign"));

		private IResourceStorage _resourceStorage;

		/// <summary>
		/// Null when the connection has no workspace.
		/// </summary>
		private IResourceStorage ResourceStorage => _resourceStorage ?? (_resourceStorage = UserConnection.Workspace?.ResourceStorage);

		#endregion

		#region Properties: Public

		public override bool IsLogging => false;
		
		/// <summary>
		/// Пользовательское соединение.
		/// </summary>
		public UserConnection UserConnection { get; set; }

		/// <summary>
		/// Id кампании, для которой выполняется процесс
		/// </summary>
		public Guid CampaignId { get; set; }

		/// <summary>
		/// Id записи, для которой выполняется процесс
		/// </summary>
		public Guid CampaignItemId { get; set; }

		/// <summary>
		/// Действие совершаемое элементом (например, начало кампании (StartEvent), добавление аудитории(AddAudience) и т.д.)
		/// </summary>
		public Guid Action { get; set; }
		
		/// <summary>
		/// Дата запуска 
		/// </summary>
		public DateTime? ScheduledDate { get; set; }

		#endregion

		#region Methods: Private

		/// <summary>
		/// StartDate is taken before SafeExecute and EndDate just before writing, so the entry
		/// spans the work. IsSuccess starts true and only the catch clears it.
		/// </summary>
		private void InternalSafeExecute(ProcessExecutingContext context) {
			var logInfo = new CampaignLogInfo {
				CampaignId = CampaignId,
				CampaignItemId = CampaignItemId,
				ScheduledDate = ScheduledDate,
				StartDate = DateTime.UtcNow,
				Action = Action,
				IsSuccess = true,
			};
			try {
				logInfo.Amount = SafeExecute(context);
			} catch (Exception e) {
				logInfo.ErrorText = e.ToString();
				logInfo.IsSuccess = false;
				var logMessage = (string)new LocalizableString(ResourceStorage, "Norlelia.Core", "CampaignEngine.Exception.ProcessFlowElement.Execute");
				Logger.ErrorFormat(logMessage, e, CampaignItemId, CampaignId);
			} finally {
				// Runs in finally, so a failed run is recorded too.
				LogElementExecution(logInfo);
			}
		}

		private void LogElementExecution(CampaignLogInfo logInfo) {
			// Failures while writing the entry are logged and swallowed, so they never reach the
			// engine.
			try {
				if (CampaignExecutionLogger != null) {
					logInfo.EndDate = DateTime.UtcNow;
					CampaignExecutionLogger.LogAction(logInfo);
				}
			} catch (Exception e) {
				var logMessage = (string)new LocalizableString(ResourceStorage, "Norlelia.Core", "CampaignEngine.Exception.Logging.LogAction");
				Logger.ErrorFormat(logMessage, e, CampaignItemId, CampaignId, logInfo.IsSuccess, logInfo.Action, logInfo.ErrorText);
			}
		}
		
		#endregion
		
		#region Methods: Protected 

		/// <summary>
		/// Returns true even when SafeExecute threw, because InternalSafeExecute catches every
		/// exception. The method is sealed, so subclasses put their work in SafeExecute.
		/// </summary>
		protected sealed override bool InternalExecute(ProcessExecutingContext context) {
			InternalSafeExecute(context);
			return true;
		}

		/// <summary>
		/// The result is stored as the log entry's Amount; this default does nothing and reports 0.
		/// </summary>
		protected virtual int SafeExecute(ProcessExecutingContext context) {
			return 0;
		}
		
		#endregion
	}
}
