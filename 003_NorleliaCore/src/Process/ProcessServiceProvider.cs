/*
 * Keeps one lazily created provider that owns a task service and, for in-process queues, a flow
 * service, both wired to one shared state service. The public StartServices builds a persistent
 * store and a FlowEngineStateService from a user connection factory. The generic overload then
 * takes the task executor item from a queue manager, creates the task service and, unless the
 * queue is external, creates the flow service. Component sets that are created or restored are
 * subscribed to the task service, so services must be started first. StopServices disposes
 * everything and clears the static state, including the instance.
 */
namespace Norlelia.Core.Process {
	#region Using Directives

	using System;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Factories;
	using Norlelia.Core.Process.Configuration;
	using Norlelia.Core.Store;

	#endregion

	public class ProcessServiceProvider : IProcessServiceProvider
	{

		#region Constructors: Private

		private ProcessServiceProvider() {
		}

		#endregion

		#region Fields: Private

		private static ProcessServiceProvider _instance;
		/// <summary>
		/// Volatile and read without the lock; the generic StartServices sets it and StopServices
		/// clears it, and while it is set the public StartServices returns at once.
		/// </summary>
		private static volatile bool _isStarted;

		private TaskService _taskService;
		private FlowService _flowService;

		/// <summary>
		/// Set by the public StartServices; it is invoked with null to get the store's connection
		/// and with serialized user info when restoring a component set.
		/// </summary>
		private System.Func<string, UserConnection> _userConnectionFactoryMethod;

		private static IMessageQueueManagerItem _flowQueue;
		private static IMessageQueueManagerItem _taskQueueManager;

		#endregion

		#region Properties: Internal

		internal IMessageQueueManagerItem TaskQueueManager {
			get {
				return _taskQueueManager;
			}
		}

		#endregion

		#region Properties: Public

		public IProcessComponentSetStateService FlowEngineStateService { get; internal set; }

		#endregion

		#region Methods: Private

		private TaskService CreateTaskService() {
			var setting = new TaskServiceSettings {
				FlowEngineStateService = FlowEngineStateService
			};
			return new TaskService(_taskQueueManager, setting);
		}

		/// <summary>
		/// The rebind must come before the resolve so the factory supplies FlowEngineStateService
		/// for IFlowSchemaStateService; constructor arguments are matched by the parameter names
		/// "flowQueue" and "flowSchemaStateService".
		/// </summary>
		private void RunInprocFlowService(IMessageQueueManager queueManager) {
			ClassFactory.ReBind<IFlowSchemaStateService, FlowEngineStateService>();
			_flowQueue = queueManager.FlowEngineInstance;
			var flowQueueArg = new ConstructorArgument("flowQueue", _flowQueue);
			var flowSchemaStateServiceArg = new ConstructorArgument("flowSchemaStateService", FlowEngineStateService);
			_flowService = ClassFactory.Get<FlowService>(flowQueueArg, flowSchemaStateServiceArg);
		}

		/// <summary>
		/// Given to FlowEngineStateService as its restore callback; it relies on the factory stored
		/// by the public StartServices, and restored sets are subscribed just like new ones.
		/// </summary>
		private ProcessComponentSet RestoreProcessComponentSet(string serializedPropertiesData, string userInfo) {
			UserConnection userConnection = _userConnectionFactoryMethod(userInfo);
			var processComponentSet = ProcessComponentSet.Restore(serializedPropertiesData, userConnection);
			Subscribe(processComponentSet);
			return processComponentSet;
		}

		#endregion

		#region Fields: Private

		private static readonly object _processServiceProviderLock = new object();

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Services are stopped in finally even if the action throws; if they were already running,
		/// StartServices does nothing but they are still stopped afterwards.
		/// </summary>
		internal static void Execute(UserConnection userConnection, Action action) {
			var instance = GetInstance();
			try {
				instance.StartServices((userInfo) => userConnection);
				action();
			} finally {
				instance.StopServices();
			}
		}

		internal void Subscribe(ProcessComponentSet processComponentSet) {
			_taskService.Subscribe(processComponentSet);
		}

		/// <summary>
		/// T must implement both interfaces because one object serves both services. Services are
		/// built only while _taskService is null, so a repeated call replaces
		/// FlowEngineStateService but keeps the existing services.
		/// </summary>
		internal void StartServices<T>(T stateService, IMessageQueueManager queueManager = null)
			where T : IProcessComponentSetStateService, IFlowSchemaStateService {
			FlowEngineStateService = stateService;
			if (queueManager == null) {
				queueManager = MessageQueueManager.Create();
			}
			if (_taskService == null) {
				_taskQueueManager = queueManager.TaskExecutorInstance;
				_taskService = CreateTaskService();
				if (!queueManager.IsExternalQueue) {
					RunInprocFlowService(queueManager);
				}
			}
			_isStarted = true;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Double-checked creation: a fast unlocked read, then ?? under the lock, so concurrent
		/// first calls build only one instance.
		/// </summary>
		public static ProcessServiceProvider GetInstance() {
			if (_instance != null) {
				return _instance;
			}
			lock (_processServiceProviderLock) {
				return _instance ?? (_instance = new ProcessServiceProvider());
			}
		}

		public void StartServices(Func<string, UserConnection> userConnectionFactoryMethod) {
			if (_isStarted) {
				return;
			}
			_userConnectionFactoryMethod = userConnectionFactoryMethod;
			// A null factory gives a null connection to the store.
			UserConnection userConnection = _userConnectionFactoryMethod?.Invoke(null);
			var persistentStore = new PersistentStore(typeof(SysPrcPersistentStore),
				userConnection, "PPS", null);
			var stateService = new FlowEngineStateService(RestoreProcessComponentSet, persistentStore);
			StartServices(stateService);
		}

		/// <summary>
		/// The flow service is disposed before its queue; after _instance is cleared, the next
		/// GetInstance returns a new provider.
		/// </summary>
		public void StopServices() {
			if (_flowService != null) {
				_flowService.Dispose();
				_flowQueue.Dispose();
				_flowService = null;
			}
			if (_taskQueueManager != null) {
				_taskQueueManager.Dispose();
			}
			_taskService = null;
			_taskQueueManager = null;
			_instance = null;
			_isStarted = false;
		}

		public ProcessComponentSet CreateProcessComponentSet(UserConnection userConnection,
				BaseProcessSchema schema) {
			// If services are not started, the cast of a null state service yields a null
			// parameter store.
			return CreateProcessComponentSet(userConnection, schema, (IProcessParameterStore)FlowEngineStateService);
		}

		public ProcessComponentSet CreateProcessComponentSet(UserConnection userConnection,
				BaseProcessSchema schema, IProcessParameterStore parameterStore) {
			var processComponentSet = new ProcessComponentSet(userConnection, schema, parameterStore);
			Subscribe(processComponentSet);
			return processComponentSet;
		}

		#endregion

	}

}
