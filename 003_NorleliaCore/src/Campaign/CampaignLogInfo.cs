/*
 * Holds one campaign log record as settable properties: amount, dates, error text, success flag,
 * and the action, campaign and optional item identifiers.
 */
using System;

namespace Norlelia.Core.Campaign {

	public class CampaignLogInfo {
		public int? Amount {
			get;
			set;
		}
		public DateTime? ScheduledDate {
			get;
			set;
		}
		public DateTime? StartDate {
			get;
			set;
		}
		public DateTime? EndDate {
			get;
			set;
		}
		public string ErrorText {
			get;
			set;
		}
		public Guid Action {
			get;
			set;
		}
		public Guid CampaignId {
			get;
			set;
		}
		public Guid? CampaignItemId {
			get;
			set;
		}
		public bool IsSuccess {
			get;
			set;
		}
	}
}
