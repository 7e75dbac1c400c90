namespace Norlelia.Core.Campaign
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Движок выполнения кампаний.
	/// </summary>
	public interface ICampaignEngine
	{
		/// <summary>
		/// Возвращает идентификаторы некорректных элементов схемы.
		/// </summary>
		/// <param name="schema">Схема кампании.</param>
		IEnumerable<string> GetInvalidSchemaElementsIdentifiers(CampaignSchema schema);

		/// <summary>
		/// Выполняет кампанию.
		/// </summary>
		/// <param name="schema">Схема кампании.</param>
		/// <param name="currentFireTime">Текущее время запуска.</param>
		void Run(CampaignSchema schema, DateTime currentFireTime);

		/// <summary>
		/// Планирует задание кампании.
		/// </summary>
		/// <param name="schema">Схема кампании.</param>
		/// <param name="runProcessName">Имя запускаемого процесса.</param>
		/// <param name="previousFireTime">Предыдущее время запуска.</param>
		void SheduleJob(CampaignSchema schema, string runProcessName, DateTime? previousFireTime);

		/// <summary>
		/// Удаляет задание кампании.
		/// </summary>
		/// <param name="campaignId">Идентификатор кампании.</param>
		void RemoveJob(Guid campaignId);
	}

	/// <summary>
	/// Журнал выполнения кампании.
	/// </summary>
	public interface ICampaignExecutionLogger
	{
		/// <summary>
		/// Записывает действие в журнал.
		/// </summary>
		/// <param name="info">Сведения о действии.</param>
		void LogAction(CampaignLogInfo info);
	}

	/// <summary>
	/// Контейнер элементов потока.
	/// </summary>
	public interface IFlowElementsContainer
	{
		/// <summary>
		/// Элементы потока.
		/// </summary>
		FlowElementCollection FlowElements
		{
			// Read-only, so the collection itself cannot be replaced, only its contents changed.
			get;
		}

		/// <summary>
		/// Признак развернутости контейнера.
		/// </summary>
		bool IsExpanded
		{
			// Settable, unlike FlowElements, so the expanded state can be toggled.
			get; set;
		}

		/// <summary>
		/// Имя контейнера.
		/// </summary>
		string Name
		{
			get; set;
		}

		/// <summary>
		/// Уникальный идентификатор контейнера.
		/// </summary>
		Guid UId
		{
			get; set;
		}
	}
}
