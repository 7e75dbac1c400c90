/*
 * Provides subclasses with helpers that turn process schema elements into executable flow elements
 * bound to one ProcessComponentSet. The constructor rejects a null process and stores it.
 * UserConnection is then read through that process on every call, so all created elements share
 * its connection. Subclasses implement CreateProcessElement and can call the protected Create*
 * helpers. User tasks and non-flow-engine subprocesses get the owning process as Owner, and their
 * SerializeToDB and IsLogging come from the schema node through InitializeFlowNodeProperties.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using Norlelia.Core.Factories;

	#endregion

	///<summary>
	/// Предоставляет базовую реализацию фабрики делегатов выполнения элементов метасхемы процесса.
	///</summary>
	internal abstract class BaseProcessElementFactory : IProcessElementFactory
	{

		#region Fields: Private

		private readonly ProcessComponentSet _process;

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Связанный процесс.
		/// </summary>
		protected ProcessComponentSet Process {
			get {
				return _process;
			}
		}

		/// <summary>
		/// Пользовательское подключение.
		/// </summary>
		protected UserConnection UserConnection {
			get {
				return _process.UserConnection;
			}
		}

		#endregion

		#region Constructors: Protected

		protected BaseProcessElementFactory(ProcessComponentSet process) {
			// Fails at construction when process is null, so the Process and UserConnection
			// getters can dereference _process without checks.
			Norlelia.Common.ValidateUtilities.CheckArgumentNull(process, "process");
			_process = process;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Создает делегат выполнения элемента метасхемы процесса.
		/// </summary>
		/// <param name="schemaElement">Элемент метасхемы, по которому будет создан экземпляр.</param>
		/// <returns>Делегат выполнения элемента метасхемы процесса.</returns>
		public abstract ProcessFlowElement CreateProcessElement(BaseProcessSchemaElement schemaElement);

		#endregion

		#region Methods: Protected

		protected ProcessFlowElement CreateStartSignalInstance() {
			return new ProcessStartSignalEvent(UserConnection);
		}

		protected ProcessTerminateEvent CreateTerminateEventInstance() {
			return new ProcessTerminateEvent();
		}

		protected ProcessFlowElement CreateIntermediateCatchSignalInstance(
				ProcessSchemaIntermediateCatchSignalEvent schemaIntermediateCatchSignalEvent) {
			// The connection is passed to ClassFactory as a named constructor argument,
			// userConnection, rather than through a direct constructor call.
			var constructorArgument = new ConstructorArgument("userConnection", UserConnection);
			var processElement = ClassFactory.Get<ProcessIntermediateCatchSignalEvent>(constructorArgument);
			// SerializeToDB is set to true here whatever the schema element says, while IsLogging
			// is taken from the schema element.
			processElement.SerializeToDB = true;
			processElement.IsLogging = schemaIntermediateCatchSignalEvent.IsLogging;
			return processElement;
		}

		protected ProcessUserTask CreateUserTaskInstance(ProcessSchemaUserTask schemaUserTask) {
			ProcessUserTaskSchemaManager processUserTaskSchemaManager = UserConnection.ProcessUserTaskSchemaManager;
			// Looks up the user task schema by the SchemaUId stored in the process element, then
			// lets that schema build the runtime task for the current connection.
			var userTaskSchema = processUserTaskSchemaManager.GetInstanceByUId(schemaUserTask.SchemaUId);
			ProcessUserTask userTask = userTaskSchema.CreateProcessUserTask(UserConnection);
			// Links the task to the containing process before its flags are copied from the schema
			// node.
			userTask.Owner = Process;
			InitializeFlowNodeProperties(userTask, schemaUserTask);
			return userTask;
		}

		protected Process CreateSubProcessInstance(ProcessSchemaSubProcess schemaSubProcess) {
			Process process;
			Guid processSchemaUId = schemaSubProcess.SchemaUId;
			ProcessSchemaManager processSchemaManager = UserConnection.ProcessSchemaManager;
			ISchemaManagerItem<ProcessSchema> item = processSchemaManager.GetItemByUId(processSchemaUId);
			// Resolves the active version of the referenced schema, so the subprocess is built
			// from that active version even when SchemaUId points at another version.
			ISchemaManagerItem<ProcessSchema> activeMetaDataItem = processSchemaManager.GetActiveVersionItem(item);
			// Chooses how the subprocess is built. If the flow engine can run the active version,
			// a ProcessComponentSet is created from its metadata and returned as is. Otherwise the
			// schema instance creates a process, which gets this process as Owner and the node's
			// SerializeToDB and IsLogging.
			if (ProcessSchemaManager.GetCanUseFlowEngine(UserConnection, activeMetaDataItem)) {
				ProcessSchema processSchema = processSchemaManager.GetInstanceFromMetaData(activeMetaDataItem.UId);
				process = Process.CreateProcessComponentSet(UserConnection, processSchema);
			} else {
				ISchemaManagerItem<ProcessSchema> schemaItem = activeMetaDataItem;
				process = schemaItem.Instance.CreateProcess(UserConnection);
				process.Owner = Process;
				InitializeFlowNodeProperties(process, schemaSubProcess);
			}
			return process;
		}

		/// <summary>
		/// Устанавливает общие свойства создаваемого процесса.
		/// </summary>
		protected void InitializeFlowNodeProperties(ProcessFlowElement flowElement,
				ProcessSchemaFlowNode schemaFlowElement) {
			// Copies only the two flags; every other property of the flow element keeps what its
			// constructor set.
			flowElement.SerializeToDB = schemaFlowElement.SerializeToDB;
			flowElement.IsLogging = schemaFlowElement.IsLogging;
		}

		#endregion
	}
}
