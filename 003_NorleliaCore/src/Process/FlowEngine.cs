/*
 * Starts process instances from process schemas. Each run builds or receives a ProcessComponentSet
 * and links it to a flow schema, which comes from the state service or is generated when none is
 * stored. It then saves the parameter info and the set itself. Schema and subprocess starts then
 * send a Start item to the task queue, while signal starts execute the start element at once. The
 * constructors must resolve the shared service provider and the component-set creator first, since
 * every other member relies on them.
 */
namespace Norlelia.Core.Process {
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	public class FlowEngine {

		#region Constructors: Public

		public FlowEngine(UserConnection userConnection) {
			this.Initialize(userConnection, null);
		}

		#endregion

		#region Constructors: Internal

		/// <summary>
		/// Only the creator delegate is taken from the passed strategy, never the strategy object
		/// itself.
		/// </summary>
		internal FlowEngine(UserConnection userConnection, ProcessComponentSetStrategy processComponentSetStrategy) {
			this.Initialize(userConnection, processComponentSetStrategy);
		}

		#endregion

		#region Fields: Private

		private ProcessServiceProvider _serviceProvider;
		private IMessageQueueManagerItem _taskQueueManager;
		/// <summary>
		/// The engine owns this instance, and Initialize sets its ProcessComponentSetCreator, so it
		/// always has a creator once a constructor has finished.
		/// </summary>
		private readonly ProcessComponentSetStrategy _strategy = new ProcessComponentSetStrategy();
		private static readonly Version _createdInAppVersion = new Version("7.7.0.0");
		private static readonly Version _trunkAppVersion = new Version("0.0.0.0");

		/// <summary>
		/// Bundles both results of initialization so that the signal start can find its start
		/// element in the same flow schema that was linked to the set.
		/// </summary>
		private class StartProcessData {
			public ProcessComponentSet ProcessComponentSet { get; set; }
			public FlowSchema FlowSchema { get; set; }
		}

		#endregion

		#region Properties: Private

		private UserConnection UserConnection { get; set; }

		/// <summary>
		/// Возвращает сервис для работы с состояниями шаблонов процессов.
		/// </summary>
		private IProcessComponentSetStateService FlowEngineStateService {
			get {
				return _serviceProvider.FlowEngineStateService;
			}
		}

		#endregion

		#region Properties: Public

		public static string CreatedInAppVersion {
			get {
				return _createdInAppVersion.ToString(4);
			}
		}

		public static string TrunkAppVersion {
			get {
				return _trunkAppVersion.ToString(4);
			}
		}

		#endregion

		#region Methods: Private

		private void Initialize(UserConnection userConnection, ProcessComponentSetStrategy strategy) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			UserConnection = userConnection;
			_serviceProvider = ProcessServiceProvider.GetInstance();
			// The public constructor passes null, so it always falls back to the provider's
			// creator, as does a strategy whose creator is null.
			_strategy.ProcessComponentSetCreator = strategy != null && strategy.ProcessComponentSetCreator != null
				? strategy.ProcessComponentSetCreator
				: _serviceProvider.CreateProcessComponentSet;
			_taskQueueManager = _serviceProvider.TaskQueueManager;
		}

		private void Verify(BaseProcessSchema schema) {
			ValidateUtilities.CheckArgumentNull(schema, "schema");
			schema.Verify();
		}

		private StartProcessData InitializeProcessInternal(BaseProcessSchema schema) {
			ProcessComponentSet processComponentSet = CreateProcessComponentSet(schema);
			return InitializeProcessInternal(processComponentSet);
		}

		private StartProcessData InitializeProcessInternal(ProcessComponentSet processComponentSet) {
			BaseProcessSchema schema = (BaseProcessSchema)processComponentSet.Schema;
			IProcessComponentSetStateService flowEngineStateService = FlowEngineStateService;
			// A stored flow schema for the schema Id is reused, and generation happens only when
			// the lookup finds nothing.
			FlowSchema flowSchema = flowEngineStateService.FindFlowSchema(schema.Id)
				?? schema.GenerateFlowSchema(flowEngineStateService);
			Dictionary<string, ProcessParameterInfo> dictionary =
				flowSchema.ParametersMapInfo;
			// Parameter info is stored under the set's UId. FlowSchemaUId is assigned before
			// Register and the save, so the saved set refers to its flow schema.
			flowEngineStateService.SaveParametersInfo(processComponentSet.UId, dictionary);
			processComponentSet.FlowSchemaUId = flowSchema.UId;
			processComponentSet.Register();
			flowEngineStateService.SaveProcessComponentSet(processComponentSet);
			return new StartProcessData {
				FlowSchema = flowSchema,
				ProcessComponentSet = processComponentSet
			};
		}

		internal static bool GetIsVersionSupported(string versionToCheck) {
			Version version;
			// TryParse returns false for null, empty or malformed text, so such input is reported
			// as unsupported instead of throwing.
			return Version.TryParse(versionToCheck, out version) && (version == _trunkAppVersion ||
				version >= _createdInAppVersion);
		}

		#endregion

		#region Methods: Internal

		internal ProcessComponentSet CreateProcessComponentSet(BaseProcessSchema schema) {
			Verify(schema);
			ProcessComponentSet processComponentSet = _strategy.ProcessComponentSetCreator(UserConnection, schema);
			// Every created set is subscribed with the provider before the caller gets it.
			_serviceProvider.Subscribe(processComponentSet);
			return processComponentSet;
		}

		internal void EnqueueProcess(ProcessComponentSet processComponentSet) {
			Schema schema = processComponentSet.Schema;
			var taskQueueItem = new TaskServiceQueueItem {
				UId = processComponentSet.UId,
				SchemaId = schema.Id,
				Type = TaskServiceQueueItemType.Start
			};
			// Nothing is executed here; only a Start item identified by the set's UId and its
			// schema Id is sent.
			_taskQueueManager.Send(taskQueueItem, 0);
		}

		internal void InitializeProcess(ProcessComponentSet processComponentSet) {
			InitializeProcessInternal(processComponentSet);
		}

		/// <summary>
		/// Выполняет схему подпроцесса.
		/// </summary>
		/// <param name="process"> ProcessComponentSet для схемы процесса. </param>
		/// <returns> Возвращает дескриптор процесса при успешном старте. </returns>
		internal virtual ProcessDescriptor RunSubProcess(ProcessComponentSet process) {
			ProcessComponentSet processComponentSet;
			// With the setting on, the given set is started as is. Otherwise a fresh set is
			// created from its schema, its state is copied with Assign, and SerializeToDB is
			// cleared on the original.
			if (GlobalAppSettings.UseCompiledSubProcessVersions) {
				processComponentSet = process;
			} else {
				processComponentSet = CreateProcessComponentSet(process.BaseProcessSchema);
				processComponentSet.Assign(process);
				process.SerializeToDB = false;
			}
			InitializeProcess(processComponentSet);
			// Parameters always come from the original process, which is the same object as
			// processComponentSet when the setting is on.
			processComponentSet.InitializeProcessComponentSetParameters(process);
			EnqueueProcess(processComponentSet);
			// The status is read right after enqueueing, so it reflects the set before the queued
			// start runs.
			return new ProcessDescriptor() {
				UId = processComponentSet.UId,
				ProcessStatus = processComponentSet.Status
			};
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Выполняет схему процесса.
		/// </summary>
		/// <param name="schema"> Схема процесса. </param>
		/// <returns> Возвращает дескриптор процесса при успешном старте. </returns>
		public virtual ProcessDescriptor RunProcess(BaseProcessSchema schema) {
			// The cast picks the string-map overload for the null argument, which would otherwise
			// be ambiguous between the two dictionary overloads.
			return RunProcess(schema, (Dictionary<string, string>)null);
		}

		/// <summary>
		/// Выполняет схему процесса с заданными параметрами.
		/// </summary>
		/// <param name="schema"> Схема процесса. </param>
		/// <param name="nameValueMap"> Ассоциативный массив параметров. </param>
		/// <returns> Возвращает дескриптор процесса при успешном старте. </returns>
		public virtual ProcessDescriptor RunProcess(BaseProcessSchema schema,
				Dictionary<string, string> nameValueMap) {
			// Initialization creates and saves the set before parameters are applied, so the saved
			// copy is written without these values.
			var data = InitializeProcessInternal(schema);
			ProcessComponentSet processComponentSet = data.ProcessComponentSet;
			processComponentSet.InitializeProcessComponentSetParameters(nameValueMap);
			EnqueueProcess(processComponentSet);
			return new ProcessDescriptor() {
				UId = processComponentSet.UId,
				ProcessStatus = processComponentSet.Status
			};
		}

		/// <summary>
		/// Выполняет схему процесса с заданными параметрами.
		/// </summary>
		/// <param name="schema">Схема процесса.</param>
		/// <param name="nameValueMap">Ассоциативный массив параметров.</param>
		/// <returns>Возвращает дескриптор процесса при успешном старте.</returns>
		public ProcessDescriptor RunProcess(BaseProcessSchema schema, Dictionary<string, object> nameValueMap) {
			var data = InitializeProcessInternal(schema);
			ProcessComponentSet processComponentSet = data.ProcessComponentSet;
			processComponentSet.InitializeProcessComponentSetParameters(nameValueMap);
			EnqueueProcess(processComponentSet);
			return new ProcessDescriptor() {
				UId = processComponentSet.UId,
				ProcessStatus = processComponentSet.Status
			};
		}

		/// <summary>
		/// Запускает по сигналу экземпляр процесса, созданный для движка (<see cref="ProcessComponentSet"/>).
		/// </summary>
		/// <param name="process"> Экземпляр процесса. </param>
		/// <param name="startSignalUId"> Сигнал запуска. </param>
		/// <param name="entityId"> Экземпляр контекстной записи. </param>
		/// <returns> Дескриптор процесса при успешном старте. </returns>
		public ProcessDescriptor RunProcess(Process process, Guid startSignalUId, Guid entityId) {
			// Casts process to ProcessComponentSet and delegates to the signal overload below.
			return RunProcess((ProcessComponentSet)process, startSignalUId, entityId);
		}

		/// <summary>
		/// Запускает экземпляр процесса по сигналу.
		/// </summary>
		/// <param name="processComponentSet"> Схема процесса. </param>
		/// <param name="startSignalUId"> Сигнал запуска. </param>
		/// <param name="entityId"> Экземпляр контекстной записи. </param>
		/// <returns> Дескриптор процесса при успешном старте. </returns>
		public virtual ProcessDescriptor RunProcess(ProcessComponentSet processComponentSet, Guid startSignalUId,
				Guid entityId) {
			ValidateUtilities.CheckArgumentNull(processComponentSet, "processComponentSet");
			// An empty signal UId is rejected, but an empty entityId is allowed and selects the
			// start without a context record.
			ValidateUtilities.CheckArgumentEmpty(startSignalUId, "startSignalUId");
			var data = InitializeProcessInternal(processComponentSet);
			FlowSchema flowSchema = data.FlowSchema;
			// The start element is looked up in the flow schema returned by initialization, and
			// only its Name is passed to Execute.
			FlowElement startSignalElement = flowSchema.GetFlowElement(startSignalUId);
			// Unlike the other overloads, this one runs the set directly through Execute rather
			// than sending it to the task queue.
			processComponentSet.IsProcessExecutedBySignal = true;
			if (GuidUtilities.IsEmpty(entityId)) {
				processComponentSet.Execute(startSignalElement.Name);
			} else {
				processComponentSet.Execute(startSignalElement.Name, entityId);
			}
			// Because execution has already run, the descriptor shows the status after Execute
			// rather than the status at enqueue time.
			return new ProcessDescriptor() {
				UId = processComponentSet.UId,
				ProcessStatus = processComponentSet.Status
			};
		}

		#endregion
	}
}
