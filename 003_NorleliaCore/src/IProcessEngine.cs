namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;
	using Norlelia.Core.DcmProcess;

	/// <summary>
	/// Задает проспекцию для объекта <see cref="ProcessEngine"/>.
	/// </summary>
	public interface IProcessEngine
	{
		/// <summary>
		/// Хранилище параметров процесса.
		/// </summary>
		IProcessParameterStore ProcessParameterStore { get; }

		/// <summary>
		/// Соединение с базой данных.
		/// </summary>
		UserConnection UserConnection { get; set; }

		/// <summary>
		/// Менеджер схемы процесса.
		/// </summary>
		ProcessSchemaManager ProcessSchemaManager { get; }

		DcmSchemaManager DcmSchemaManager { get; }

		EntitySchemaManager EntitySchemaManager { get; }

		/// <summary>
		/// Максимальное количество итераций в случае обнаружения цикла.
		/// </summary>
		int MaxLoopCount { get; }

		/// <summary>
		/// Коллекция зарегистрированных процессов.
		/// </summary>
		Dictionary<ProcessStatus, Guid> ProcessActivityStatus { get; }

		/// <summary>
		/// Коллекция зарегистрированных событий процессов.
		/// </summary>
		Dictionary<Guid, List<ProcessSchemaListener>> SysEntityPrcStartEvents { get; }

		/// <summary>
		/// Наименование поля для хранения идентификаторов слушателей процесса .
		/// </summary>
		string ProcessListenersColumnName { get; }

		/// <summary>
		/// Исполнитель процесса.
		/// </summary>
		IProcessExecutor ProcessExecutor { get; }

		/// <summary>
		/// Stores the parameter data of the given process.
		/// </summary>
		void SetProcessPropertiesData(Norlelia.Core.Process.Process process);

		void SetProcess(Norlelia.Core.Process.Process process);

		/// <summary>
		/// Удаляет процесс из коллекции процессов.
		/// </summary>
		/// <param name="processUId">Идентификатор процесса.</param>
		/// <returns>Признак успешного завершения.</returns>
		bool RemoveCurrentProcess(string processUId);

		/// <summary>
		/// Удаляет данные параметров процесса из хранилища данных.
		/// </summary>
		/// <param name="processUId">Идентификатор параметров процесса.</param>
		/// <returns>Признак успешного завершения.</returns>
		bool RemoveProcessPropertiesData(string processUId);

		/// <summary>
		/// Удаляет данные из хранилища параметров процессов вложенных 
		/// процессов в процессе с заданным идентификатором.
		/// </summary>
		/// <param name="ownerProcessUId">Идентификатор процесса.</param>
		void RemoveSubProcessPropertiesDataByOwnerProcessUId(string ownerProcessUId);

		/// <summary>
		/// Raises a named signal within the given execution context.
		/// </summary>
		void ThrowSignal(ProcessExecutingContext context, string signal);

		void ThrowMessage(string processUId, string message);

		/// <summary>
		/// Возвращает процесс из кэша <see cref="UserConnection.DBEngine"/> .
		/// Если процесс не найден в кэше, то возвращает из базы данных.
		/// </summary>
		/// <param name="sysProcessDataId"> Идентификатор процесса.</param>
		/// <param name="sysProcessData">Процесс.</param>
		/// <returns>Возвращает истину с процессом, если процесс найден в кэше.</returns>
		bool TryGetSysProcessData(Guid sysProcessDataId, out SysProcessData sysProcessData);

		/// <summary>
		/// Возвращает процесс из базы данных по его идентификатору.
		/// </summary>
		/// <param name="processUId">Идентификатор процесса.</param>
		/// <returns>Объект процесса из базы данных.</returns>
		SysProcessData GetProcessFromDBByUId(Guid processUId);


		/// <summary>
		/// Инициализирует процесс и сохраняет его в кэш.
		/// </summary>
		/// <param name="processUId">Идентификатор процесса.</param>
		/// <param name="findInDB">Флаг отвечающий за загрузку процесса из базы данных.</param>
		/// <returns>Объект процесса.</returns>
		/// <remarks>
		/// <para>Для загрузки фабрики процесса создается список параметров, который 
		/// будет передан в инициализируемый процесс, а так же передается контекст пользователя.</para>
		/// <para>Если значение параметра <paramref name="findInDB"/> равно истина, то
		/// процесс загружается из базы данных.</para>
		/// <para>Если в процессе используется параметр “mode” со значением 
		/// “debug”, то процесс выводится в консоль.</para>
		/// <para>После инициализации процесса задаются значения данных параметров процесса.</para>
		/// </remarks>
		Norlelia.Core.Process.Process FindProcessByUId(string processUId, bool findInDB);

		/// <summary>
		/// Инициализирует процесс и сохраняет его в кэш.
		/// </summary>
		/// <param name="processUId">Идентификатор процесса.</param>
		/// <returns>Объект процесса. Null в случае его отсутствия.</returns>
		Norlelia.Core.Process.Process FindProcessByUId(string processUId);

		/// <summary>
		/// Инициализирует процесс и сохраняет его в кэш.
		/// </summary>
		/// <param name="processUId">Идентификатор процесса.</param>
		/// <param name="findInDB">Флаг отвечающий за загрузку процесса из базы данных.</param>
		/// <returns>Объект процесса.</returns>
		/// <remarks>
		/// <para>Для загрузки фабрики процесса создается список параметров, который 
		/// будет передан в инициализируемый процесс, а так же передается контекст пользователя.</para>
		/// <para>Если значение параметра <paramref name="findInDB"/> равно истина, то
		/// процесс загружается из базы данных.</para>
		/// <para>Если в процессе используется параметр “mode” со значением 
		/// “debug”, то процесс выводится в консоль.</para>
		/// <para>После инициализации процесса задаются значения данных параметров процесса.</para>
		/// </remarks>
		Norlelia.Core.Process.Process GetProcessByUId(string processUId, bool findInDB);

		/// <summary>
		/// Инициализирует процесс и сохраняет его в кэш.
		/// </summary>
		/// <param name="processUId">Идентификатор процесса.</param>
		/// <returns>Объект процесса.</returns>
		Norlelia.Core.Process.Process GetProcessByUId(string processUId);

		/// <summary>
		/// Регистрирует процесс запуска которого зависит от внесения изменений в объект системы.
		/// </summary>
		/// <param name="recordId">Идентификатор объекта, для которого регистрируется запуск процесса.</param>
		/// <param name="entitySchemaUId">Идентификатор схемы объекта.</param>
		/// <param name="processElementUId">Идентификатор процесса, используемого как слушателя изменений 
		/// в объекте системы.</param>
		/// <param name="conditionData">Данные условия запуска процесса.</param>
		/// <param name="changedColumns">Колонки, редактирование которых будет перезапускать процесс.</param>
		/// <param name="entityChangeType">Тип действия с объектом, при котором срабатывает запуск процесса.</param>
		void AddProcessListener(Guid recordId, Guid entitySchemaUId, Guid processElementUId,
			string conditionData = null, string changedColumns = null,
			EntityChangeType entityChangeType = EntityChangeType.Updated);

		/// <summary>
		/// Регистрирует процесс запуска которого зависит от внесения изменений в объект системы.
		/// </summary>
		/// <param name="entity">Объект схемы <see cref="Entity"/>, для которого <param name="processElementUId"> 
		/// регистрируется запуск процесса </param>.</param>
		/// <param name="processElementUId">Идентификатор процесса, используемого как слушателя изменений 
		/// в объекте системы.</param>
		/// <param name="conditionData">Данные условия запуска процесса.</param>
		/// <param name="changedColumns">Колонки, редактирование которых будет перезапускать процесс.</param>
		/// <param name="entityChangeType">Тип действия с объектом, при котором срабатывает запуск процесса.</param>
		void AddProcessListener(Entity entity, Guid processElementUId, string conditionData = null,
			string changedColumns = null, EntityChangeType entityChangeType = EntityChangeType.Updated);

		/// <summary>
		/// Удаляет регистрацию процесса запуска которого зависит от внесения изменений в объект системы.
		/// </summary>
		/// <param name="entityId">Идентификатор объекта, для которого осуществляется удаление.</param>
		/// <param name="entitySchemaUId">Идентификатор схемы объекта.</param>
		/// <param name="processElementUId">Идентификатор процесса, используемого как слушателя изменений 
		/// в объекте системы.</param>
		/// <param name="entityChangeType">Тип действия с объектом, при котором срабатывает запуск процесса.</param>
		/// <param name="workspaceId">Идентификатор проекта.</param>
		void RemoveProcessListener(Guid entityId, Guid entitySchemaUId, Guid processElementUId,
			EntityChangeType entityChangeType = EntityChangeType.Updated, Guid? workspaceId = null);

		/// <summary>
		/// Удаляет активность из <see cref="ProcessActivity"/> по <see><cref>processElUId</cref></see>.
		/// </summary>
		/// <param name="activityId">Идентификатор записи.</param>
		/// <param name="processElUId">Идентификатор процесса.</param>
		/// <param name="activityStatusId">Идентификатор статуса.</param>
		bool RemoveActivityProcessListener(Guid activityId, Guid processElUId, Guid activityStatusId);

		/// <summary>
		/// Запускает активити процесс на выполнение.
		/// </summary>
		/// <param name="processElementUId">Идентификатор процесса.</param>
		/// <param name="parameters">Объект механизма процесса.</param>
		/// <returns>Признак успешного завершения.</returns>
		bool CompleteExecuting(Guid processElementUId, params object[] parameters);

		/// <summary>
		/// Инициализирует выполнение процесса.
		/// </summary>
		/// <param name="processElementUId">Идентификатор процесса.</param>
		/// <param name="parameters">Параметры выполнения процесса.</param>
		/// <returns>Признак успешного завершения.</returns>
		bool ExecuteProcessElementByUId(Guid processElementUId, params object[] parameters);

		/// <summary>
		/// Инициализирует выполнение процесса.
		/// </summary>
		/// <param name="processElement">Объект процесса.</param>
		/// <param name="parameters">Параметры выполнения процесса.</param>
		/// <returns>Истина, если процесс завершен.</returns>
		bool ExecuteProcessElement(ProcessActivity processElement, params object[] parameters);

		/// <summary>
		/// Инициализирует выполнение процесса.
		/// </summary>
		/// <param name="processElement">Элемент процесса.</param>
		/// <param name="parameters">Параметры выполнения процесса.</param>
		/// <returns>Признак успешного завершения.</returns>
		bool ExecuteProcessFlowElement(ProcessFlowElement processElement, params object[] parameters);

		/// <summary>
		/// Возвращает идентификатор процесса по идентификатору процесса.
		/// </summary>
		/// <param name="processElementUId">Идентификатор процесса.</param>
		/// <param name="sysProcessId">Идентификатор процесса.</param>
		/// <returns>Идентификатор процесса (Если процесс не найден, то Guid.Empty).</returns>
		bool TryGetSysProcessId(Guid processElementUId, out Guid sysProcessId);

		/// <summary>
		/// Инициализирует объект процесса по уникальному идентификатору элемента схемы процесса.
		/// </summary>
		/// <param name="processElementUId">Идентификатор процесса.</param>
		/// <returns>Элемент процесса.</returns>
		ProcessActivity FindProcessElementByUId(Guid processElementUId);

		/// <summary>
		/// Returns the flow element for a schema element identifier.
		/// </summary>
		ProcessFlowElement FindProcessFlowElementByUId(Guid processElementUId);

		/// <summary>
		/// Инициализирует объект процесса по уникальному идентификатору элемента схемы процесса.
		/// </summary>
		/// <param name="processElementUId">Идентификатор процесса.</param>
		/// <returns>Объект процесса.</returns>
		Norlelia.Core.Process.Process FindProcessByProcessElementUId(Guid processElementUId);

		/// <summary>
		/// Инициализирует объект процесса по уникальному идентификатору процесса или иных элементов схемы процесса.
		/// </summary>
		/// <param name="elementUId">Идентификатор элемента.</param>
		/// <returns>Объект процесса.</returns>
		Norlelia.Core.Process.Process GetProcessByElementUId(Guid elementUId);

		/// <summary>
		/// Привязывает процесс к объекту системы.
		/// </summary>
		/// <param name="process">Процесс</param>
		/// <param name="entitySchemaUId">Идентификатор схемы объекта</param>
		/// <param name="entityId">Идентификатор объекта</param>
		void LinkProcessToEntity(Norlelia.Core.Process.Process process, Guid entitySchemaUId, Guid entityId);

		/// <summary>
		/// Проверяет, привязан ли процесс к объекту
		/// </summary>
		/// <param name="process">Процесс</param>
		/// <param name="entitySchemaUId">Идентификатор схемы объекта</param>
		/// <param name="entityId">Идентификатор объекта</param>
		/// <returns>True - процесс привязан к объекту; False, если нет</returns>
		bool GetIsProcessLinkedToEntity(Norlelia.Core.Process.Process process, Guid entitySchemaUId, Guid entityId);

		/// <summary>
		/// Возвращает коллекцию активностей, зарегистрированных для передачи данных в процесс.
		/// </summary>
		/// <param name="userConnection">Соединение с базой данных.</param>
		/// <param name="entity">Объект системы в котором содержатся передаваемые данные.</param>
		/// <param name="changeType">Тип события в объекте системы.</param>
		/// <returns>Коллекция процессов.</returns>
		Collection<ProcessListener> GetProcessListeners(UserConnection userConnection,
			Entity entity, EntityChangeType changeType);

		/// <summary>
		/// Возвращает коллекцию активностей, зарегистрированных для передачи данных в процесс.
		/// </summary>
		/// <param name="userConnection">Соединение с базой данных.</param>
		/// <param name="entity">Объект системы в котором содержатся передаваемые данные.</param>
		/// <param name="entityId">Идентификатор записи объекта системы в котором содержатся передаваемые данные.</param>
		/// <param name="changeType">Тип события в объекте системы.</param>
		/// <param name="checkIsColumnChanged">Признак проверки изменения полей.</param>
		/// <returns>Коллекция процессов.</returns>
		Collection<ProcessListener> GetProcessListeners(UserConnection userConnection,
			Entity entity, Guid entityId, EntityChangeType changeType, bool checkIsColumnChanged);

		/// <summary>
		/// Возвращает коллекцию активностей, зарегистрированных для передачи данных в процесс.
		/// </summary>
		/// <param name="entity">Объект системы в котором содержатся передаваемые данные.</param>
		/// <param name="changeType">Тип события в объекте системы.</param>
		/// <returns>Коллекция процессов.</returns>
		Collection<ProcessSchemaListener> GetProcessSchemaListeners(Entity entity, EntityChangeType changeType);

		/// <summary>
		/// Возвращает коллекцию процессов для продолжения выполнения в случае,
		/// если активность процесса ожидает реакции клиента.
		/// </summary>
		/// <param name="userConnection">Соединение с базой данных.</param>
		/// <param name="entity">Объект системы, из которого получаются данные для обработки процессом.</param>
		/// <param name="processListeners">Коллекция элементов процесса, зарегистрированных 
		/// для обработки данных объекта системы.</param>
		/// <returns>Коллекция процессов.</returns>
		Collection<ProcessDescriptor> ContinueExecuting(UserConnection userConnection,
			Entity entity, Collection<ProcessListener> processListeners);

		/// <summary>
		/// Инициализирует процессы зарегистрированные для обработки действия над объектом системы.
		/// </summary>
		/// <param name="userConnection">Соединение с базой данных.</param>
		/// <param name="entity">Объект системы, из которого получаются данные для обработки процессом.</param>
		/// <param name="listeners">Коллекция процессов, зарегистрированных для обработки действия над объектом системы.</param>
		/// <returns>Коллекция процессов <see cref="ProcessDescriptor" />.</returns>
		Collection<ProcessDescriptor> RunProcesses(UserConnection userConnection, Entity entity,
			Collection<ProcessSchemaListener> listeners);

		/// <summary>
		/// Инициализирует процесс при срабатывании таймера.
		/// </summary>
		/// <param name="processSchemaId">Идентификатор инициализируемого процесса.</param>
		/// <param name="processSchemaElementUId">Идентификатор инициализируемого элемента процесса.</param>
		void RunProcessByStartTimerEvent(Guid processSchemaId, Guid processSchemaElementUId);

		/// <summary>
		/// Запускает процесс DCM.
		/// </summary>
		/// <param name="entityPrimaryColumnValue">Значение первичного столбца <see cref="Entity"/> объекта.</param>
		/// <param name="dcmSchema">Схема процесса DCM.</param>
		/// <returns>Процесс.</returns>
		Norlelia.Core.Process.Process RunDcmProcess(Guid entityPrimaryColumnValue, DcmSchema dcmSchema);

		/// <summary>
		/// Отменяет процесс DCM, если у него выключен параметр "Активный".
		/// </summary>
		/// <param name="entitySchemaUId">Идентификатор схемы объекта.</param>
		/// <param name="entityId">Идентификатор объекта.</param>
		void CancelNotEnabledDcmProcess(Guid entitySchemaUId, Guid entityId);

		/// <summary>
		/// Инициализирует процессы DCM.
		/// </summary>
		/// <param name="entity">Объект, для которого выполняются процессы.</param>
		/// <param name="listeners">Коллекция слушателей <see cref="ProcessListener"/>.</param>
		/// <returns>Коллекция процессов.</returns>
		Collection<Norlelia.Core.Process.Process> RunDcmProcesses(Entity entity, IList<ProcessListener> listeners);

		/// <summary>
		/// Синхронизирует информацию о процессе с информацией в сщуществйющих активностях.
		/// </summary>
		/// <param name="activity">Активность.</param>
		/// <param name="savingContext">Контекст сохранения.</param>
		void SynchronizeProcessNotification(IEntity activity, ProcessExecutingContext savingContext);

		/// <summary>
		/// Completes an activity with the named parameter values and returns the descriptor of the
		/// resulting process.
		/// </summary>
		ProcessDescriptor CompleteExecuting(ProcessActivity processElement,
			IReadOnlyDictionary<string, object> parameterValues, params object[] arguments);
	}
}
