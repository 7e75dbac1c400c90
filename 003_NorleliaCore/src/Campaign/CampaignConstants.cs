namespace Norlelia.Core.Campaign
{

	/// <summary>
	/// Константы кампаний.
	/// </summary>
	public static class CampaignConstants
	{
		/// <summary>
		/// Имя логгера кампаний.
		/// </summary>
		public const string CampaignLoggerName = "Campaign";

		/// <summary>
		/// Имя менеджера ресурсов.
		/// </summary>
		public const string ResourceManagerName = "Norlelia.Core";
	}

	/// <summary>
	/// Тип элемента схемы кампании.
	/// </summary>
	public enum CampaignSchemaElementType
	{
		/// <summary>
		/// Values are implicit, starting with AddAudience at 0; inserting a member shifts every
		/// later value.
		/// </summary>
		AddAudience,
		MoveAudience,
		Transition,
		SyncTask,
		AsyncTask,
		StartEvent
	}
}
