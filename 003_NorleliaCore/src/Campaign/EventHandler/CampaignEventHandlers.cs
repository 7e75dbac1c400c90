namespace Norlelia.Core.Campaign.EventHandler
{

	/// <summary>
	/// Обработчик события после сохранения кампании.
	/// </summary>
	public interface IOnCampaignAfterSave
	{
		/// <summary>
		/// Called with no arguments, so the implementation must already hold the campaign it acts
		/// on.
		/// </summary>
		void OnAfterSave();
	}

	/// <summary>
	/// Обработчик события перед сохранением кампании.
	/// </summary>
	public interface IOnCampaignBeforeSave
	{
		void OnBeforeSave();
	}

	/// <summary>
	/// Обработчик события копирования кампании.
	/// </summary>
	public interface IOnCampaignCopy
	{
		void OnCopy();
	}

	/// <summary>
	/// Обработчик события удаления кампании.
	/// </summary>
	public interface IOnCampaignDelete
	{
		void OnDelete();
	}

	/// <summary>
	/// Обработчик события запуска кампании.
	/// </summary>
	public interface IOnCampaignStart
	{
		void OnStart();
	}

	/// <summary>
	/// Handler of the finalization of a campaign (its run is brought to an end).
	/// </summary>
	public interface IOnCampaignFinalize
	{
		void OnFinalize();
	}

	/// <summary>
	/// Обработчик события остановки кампании.
	/// </summary>
	public interface IOnCampaignStop
	{
		void OnStop();
	}

	/// <summary>
	/// Обработчик события проверки кампании.
	/// </summary>
	public interface IOnCampaignValidate
	{
		void OnValidate();
	}
}
