namespace Norlelia.Core.Process
{
	#region Using Directives

	using System;
	using Norlelia.Common;
	using Norlelia.Core.DB;
	using Norlelia.Core.Process.Configuration;

	#endregion

	/// <summary>
	/// Контейнер для создания процессного представления бизнес-процесса. 
	/// </summary>
	internal class ProcessFactory : IProcessFactory
	{

		#region Fields: Private

		/// <summary>
		/// Провайдер сервисного контейнера. 
		/// </summary>
		private readonly IProcessServiceProvider _serviceProvider;

		/// <summary>
		/// Контекст взаимодействия с базой данных.
		/// </summary>
		private readonly UserConnection _userConnection;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Инициализирует экземпляр контейнера.
		/// </summary>
		/// <param name="serviceProvider">Провайдер сервисов.</param>
		/// <param name="userConnection">Контекст взимодействия с базой данных.</param>
		public ProcessFactory(IProcessServiceProvider serviceProvider, UserConnection userConnection) {
			// Both dependencies are checked here so that later calls never fail on a null field.
			ValidateUtilities.CheckArgumentNull(serviceProvider, "serviceProvider");
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			_serviceProvider = serviceProvider;
			_userConnection = userConnection;
		}

		#endregion

		#region Methods: Private

		private bool GetCanUseFlowEngine(ISchemaManagerItem<ProcessSchema> item) {
			return ProcessSchemaManager.GetCanUseFlowEngine(_userConnection, item);
		}

		private ProcessSchema GetProcessSchema(Guid schemaUId) {
			return _userConnection.ProcessSchemaManager.GetInstanceFromMetaData(schemaUId);
		}

		private ProcessComponentSet GetProcessComponentSet(Guid schemaUId) {
			ProcessSchema processSchema = GetProcessSchema(schemaUId);
			return _serviceProvider.CreateProcessComponentSet(_userConnection, processSchema);
		}

		private Process GetProcess(ISchemaManagerItem<ProcessSchema> item) {
			return item.Instance.CreateProcess(_userConnection);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Создает представление процесса на основе элемента хранения. 
		/// </summary>
		/// <param name="managerItem">Элемент хранения процесса.</param>
		/// <returns>Представление процесса.</returns>
		public Process Create(ISchemaManagerItem managerItem) {
			// The cast throws InvalidCastException when the item does not store a ProcessSchema,
			// so only process schema items may be passed in.
			ISchemaManagerItem<ProcessSchema> item = (ISchemaManagerItem<ProcessSchema>)managerItem;
			// When the flow engine is not allowed, the process is built straight from the item's
			// already loaded schema instance.
			if (!GetCanUseFlowEngine(item)) {
				return GetProcess(item);
			}
			// The flow-engine path ignores the item's instance and reloads the schema from
			// metadata by UId, so the component set reflects the stored schema.
			return GetProcessComponentSet(managerItem.UId);
		}

		#endregion

	}
}
