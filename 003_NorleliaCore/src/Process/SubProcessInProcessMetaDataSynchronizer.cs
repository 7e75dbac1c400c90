using System;
using System.Collections.Generic;
using System.Linq;
using Norlelia.Common;
using Norlelia.Core.DB;

namespace Norlelia.Core.Process {

	#region Class: SubProcessInProcessMetaDataSynchronizer

	/// <summary>
	/// Класс синхронизации метаданных вложенных процессов для записей в таблице SysSubProcessInProcess
	/// при сохранении схемы, с информацией о вложенных процессах в других хранилищах.
	/// </summary>
	internal class SubProcessInProcessMetaDataSynchronizer : BaseProcessMetaDataSynchronizer
	{

		#region Constants: Private

		/// <summary>
		/// Псевдоним колонки, в которой находится идентификатор процесса.
		/// </summary>
		private const string ProcessColumnAlias = "ProcessUId";

		/// <summary>
		/// Псевдоним колонки, в которой находится идентификатор родительского процесса.
		/// </summary>
		private const string ParentProcessColumnAlias = "ParentProcessUId";

		/// <summary>
		/// Псевдоним колонки, в которой находится идентификатор вложенного процесса.
		/// </summary>
		private const string SubProcessColumnAlias = "SubProcessUId";

		/// <summary>
		/// Псевдоним колонки, в которой находится идентификатор родительского вложенного процесса.
		/// </summary>
		private const string ParentSubProcessColumnAlias = "ParentSubProcessUId";

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Создает экземпляр класса <see cref="SubProcessInProcessMetaDataSynchronizer"/>.
		/// </summary>
		/// <param name="queryExecutor">Экземпляр <see cref="IQueryExecutor"/>.</param>
		public SubProcessInProcessMetaDataSynchronizer(IQueryExecutor queryExecutor) : base(queryExecutor) { }

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Имя схемы сущности, в которой сохраняется информация о вложенных процессах.
		/// </summary>
		protected override string EntitySchemaName => "SysSubProcessInProcess";

		#endregion

		#region Methods: Private

		/// <summary>
		/// Elements that reference no nested schema (empty SchemaUId) are not recorded.
		/// </summary>
		private IEnumerable<ProcessSchemaSubProcess> GetValidSubProcessElements(ProcessSchema process) {
			return process.GetBaseSchemaElements()
				.OfType<ProcessSchemaSubProcess>()
				.Where(subProcessElement => subProcessElement.SchemaUId.IsNotEmpty());
		}

		#endregion

		#region Methods: Public

		public override void SaveData(ProcessSchema process) {
			(ProcessSchemaManager processSchemaManager, Guid processUId, Guid parentProcessUId, _) =
				PrepareProcessData(process);
			// Old rows are deleted by process UId before new ones are inserted, so saving again
			// does not duplicate rows.
			RemoveBindedProcessDataByColumns(process, ProcessColumnAlias);
			SaveElementsData(GetValidSubProcessElements(process), (insertQuery, subProcessElement) => {
				Guid subProcessSchemaUId = subProcessElement.SchemaUId;
				// The referenced nested schema must exist in the manager, since its UId and
				// ParentUId are read without a check.
				ISchemaManagerItem<ProcessSchema> subprocess = processSchemaManager.GetItemByUId(subProcessSchemaUId);
				Guid subProcessParentUId = GetParentOrProcessUId(subprocess.UId, subprocess.ParentUId, processUId);
				insertQuery.Set(ProcessColumnAlias, Column.Parameter(process.UId));
				insertQuery.Set(ParentProcessColumnAlias, Column.Parameter(parentProcessUId));
				insertQuery.Set(SubProcessColumnAlias, Column.Parameter(subProcessSchemaUId));
				insertQuery.Set(ParentSubProcessColumnAlias, Column.Parameter(subProcessParentUId));
			});
		}

		/// <summary>
		/// Deletes using both the process and the nested-process columns, unlike SaveData, which
		/// clears rows by process only.
		/// </summary>
		public override void RemoveData(ProcessSchema process) {
			RemoveBindedProcessDataByColumns(process, ProcessColumnAlias, SubProcessColumnAlias);
		}

		#endregion

	}

	#endregion

}
