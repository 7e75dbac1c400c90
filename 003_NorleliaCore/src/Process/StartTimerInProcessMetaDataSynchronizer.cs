using System.Collections.Generic;
using System.Linq;
using Norlelia.Core.DB;

namespace Norlelia.Core.Process {
	#region Class: StartTimerInProcessMetaDataSynchronizer

	/// <summary>
	/// Класс синхронизации метаданных таймерных событий для записей в таблице SysStartTimerInProcess
	/// при сохранении схемы, с информацией о таймерных событиях в других хранилищах.
	/// </summary>
	internal class StartTimerInProcessMetaDataSynchronizer : BaseProcessMetaDataSynchronizer
	{

		#region Constants: Private

		/// <summary>
		/// Псевдоним колонки, в которой находится идентификатор процесса.
		/// </summary>
		private const string ProcessColumnAlias = "ProcessUId";

		/// <summary>
		/// Псевдоним колонки, в которой находится тип выражения
		/// </summary>
		private const string ExpressionTypeColumnAlias = "ExpressionType";

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Создает экземпляр класса <see cref="StartTimerInProcessMetaDataSynchronizer"/>.
		/// </summary>
		/// <param name="queryExecutor">Экземпляр <see cref="IQueryExecutor"/>.</param>
		public StartTimerInProcessMetaDataSynchronizer(IQueryExecutor queryExecutor) : base(queryExecutor) { }

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Имя схемы сущности, в которой сохраняется информация о таймерных событиях.
		/// </summary>
		protected override string EntitySchemaName {
			get {
				return "SysStartTimerInProcess";
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Elements without a cron expression are skipped, so only timer starts with a cron
		/// schedule get a SysStartTimerInProcess row.
		/// </summary>
		private IEnumerable<ProcessSchemaStartTimerEvent> GetValidStartTimerElements(ProcessSchema process) {
			return process.GetBaseSchemaElements()
				.OfType<ProcessSchemaStartTimerEvent>()
				.Where(startTimerElement => startTimerElement.CronExpression != null);
		}

		#endregion

		#region Methods: Public

		public override void SaveData(ProcessSchema process) {
			// Existing rows for this process are deleted first, so saving again replaces them
			// instead of adding duplicates.
			RemoveBindedProcessDataByColumns(process, ProcessColumnAlias);
			SaveElementsData(GetValidStartTimerElements(process), (insertQuery, startTimerElement) => {
				insertQuery.Set(ProcessColumnAlias, Column.Parameter(process.UId));
				insertQuery.Set(ExpressionTypeColumnAlias, Column.Parameter((int)startTimerElement.ExpressionType));
			});
		}

		/// <summary>
		/// Removal deletes by process only, the same rows that SaveData writes.
		/// </summary>
		public override void RemoveData(ProcessSchema process) {
			RemoveBindedProcessDataByColumns(process, ProcessColumnAlias);
		}

		#endregion

	}

	#endregion

}
