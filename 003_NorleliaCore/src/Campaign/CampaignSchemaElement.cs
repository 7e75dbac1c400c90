namespace Norlelia.Core.Campaign
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core.Process;

	#endregion

	#region Class: CampaignSchemaElement

	/// <summary>
	/// Element of a campaign schema, linked to the elements before and after it.
	/// </summary>
	public class CampaignSchemaElement : BaseProcessSchemaElement
	{

		#region Class: ElementScheduleProvider

		/// <summary>
		/// Works out the fire time of one element by the rules of the campaign schedule.
		/// </summary>
		private class ElementScheduleProvider : CampaignScheduleProvider
		{
			internal DateTime GetFireTime(CampaignSchemaElement element, int defaultPeriod, DateTime benchmarkUtcDateTime,
					bool isCurrentFireTime) {
				return GetElementFireTime(element, defaultPeriod, benchmarkUtcDateTime, isCurrentFireTime, false);
			}
		}

		#endregion

		#region Fields: Private

		private List<CampaignSchemaElement> _incomings;
		private List<CampaignSchemaElement> _outgoings;

		#endregion

		#region Constructors: Public

		public CampaignSchemaElement() { }

		public CampaignSchemaElement(CampaignSchemaElement source) : base(source) {
			ElementType = source.ElementType;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Kind of the element.
		/// </summary>
		public virtual CampaignSchemaElementType ElementType { get; set; }

		/// <summary>
		/// Elements whose links lead into this one.
		/// </summary>
		public List<CampaignSchemaElement> Incomings {
			get {
				return _incomings ?? (_incomings = new List<CampaignSchemaElement>());
			}
		}

		/// <summary>
		/// Elements this one's links lead to.
		/// </summary>
		public List<CampaignSchemaElement> Outgoings {
			get {
				return _outgoings ?? (_outgoings = new List<CampaignSchemaElement>());
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the time of day the element fires at, or null when it fires by the default
		/// period of the campaign.
		/// </summary>
		public virtual TimeSpan? GetFireTime() {
			return null;
		}

		/// <summary>
		/// Returns the next time the element fires after <paramref name="benchmarkUtcDateTime"/>:
		/// at its own time of day, or else at the next step of the default period.
		/// </summary>
		/// <param name="defaultPeriod">Default fire period of the campaign, in minutes.</param>
		/// <param name="benchmarkUtcDateTime">Time the calculation starts from.</param>
		/// <param name="isCurrentFireTime">True when the benchmark time itself may be returned.</param>
		public virtual DateTime GetFireTime(int defaultPeriod, DateTime benchmarkUtcDateTime, bool isCurrentFireTime) {
			return new ElementScheduleProvider().GetFireTime(this, defaultPeriod, benchmarkUtcDateTime,
				isCurrentFireTime);
		}

		/// <summary>
		/// Creates the run-time element that does the work of the schema element.
		/// </summary>
		public virtual ProcessFlowElement CreateProcessFlowElement(UserConnection userConnection) {
			return new CampaignProcessFlowElement {
				UserConnection = userConnection,
				UId = Guid.NewGuid(),
				Name = Name,
				SchemaElementUId = UId,
				CampaignItemId = UId
			};
		}

		public override object Clone() {
			return new CampaignSchemaElement(this);
		}

		#endregion

	}

	#endregion

}
