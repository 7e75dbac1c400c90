/*
 * Wraps a subprocess as a flow element of a parent process by standing in for a real Process built
 * from a process schema. The inner process is built lazily on first access to Instance. Its schema
 * comes from ActiveSchemaUId when that is set; otherwise it comes from InitialSchemaUId and, on a
 * fresh start, that schema's active version. ProcessFactory then creates it. Nearly every property
 * and method forwards to that inner process; UserConnection is the exception and lives on the
 * proxy. The proxy subscribes to inner events so it can prepare parameters before execution,
 * re-register itself with the owner and supply a replacement on re-execution.
 * WritePropertiesDataToOwner and ReadPropertiesDataFromOwner save and restore the built version,
 * identity, name and status.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Globalization;
	using Norlelia.Common;

	#region Class: SubProcessProxy

	/// <summary>
	/// Class of process, which provides subprocess operation.
	/// </summary>
	public class SubProcessProxy : Process, IWritableProcessElement, IReadableProcessElement
	{
		#region Fields: private

		/// <summary>
		/// Process passed in as owner at construction; InitializeOwnProperties hands it to the
		/// inner instance as its Owner each time the instance is built.
		/// </summary>
		private readonly Process _parentProcess;
		/// <summary>
		/// Inner process that all forwarded members act on; null until the Instance getter or
		/// ReadPropertiesDataFromOwner builds it, and replaced whenever InitializeInstance runs
		/// again.
		/// </summary>
		private Process _instance;
		/// <summary>
		/// Supplied by the internal constructor or created on first use by the ProcessFactory
		/// property.
		/// </summary>
		private IProcessFactory _processFactory;
		/// <summary>
		/// Kept on the proxy rather than forwarded; schema lookup in GetInstance and
		/// CreateProcessFactory both read it, so it must be set before the inner instance is first
		/// built.
		/// </summary>
		private UserConnection _userConnection;

		#endregion

		#region Constructors: protected

		/// <summary>
		/// Only stores the connection and owner; no schema is resolved here, so InitialSchemaUId
		/// can still be set before anything touches Instance.
		/// </summary>
		protected SubProcessProxy(UserConnection userConnection, Process ownerProcess)
		{
			_userConnection = userConnection;
			_parentProcess = ownerProcess;
		}

		#endregion

		#region Constructors: internal

		/// <summary>
		/// Lets the caller supply the factory, so CreateProcessFactory is never needed for this
		/// proxy.
		/// </summary>
		internal SubProcessProxy(UserConnection userConnection, Process ownerProcess,
				IProcessFactory processFactory) : 
						this(userConnection, ownerProcess)
		{
			_processFactory = processFactory;
		}

		#endregion

		#region Properties: private

		private Process Instance
		{
			get
			{
				// Lazy build for a fresh start: true asks GetInstance for the active schema
				// version and prepares a memory parameter store. Every forwarded member passes
				// through here, so even reading UId or Name can trigger the schema lookup and the
				// InitialSchemaUId check.
				if (_instance == null)
				{
					InitializeInstance(true);
				}
				return _instance;
			}
		}

		private IProcessFactory ProcessFactory
		{
			get
			{
				// Created once and cached; later calls return the same factory.
				return _processFactory ?? (_processFactory = CreateProcessFactory());
			}
		}

		#endregion

		#region Properties: protected

		/// <summary>
		/// Uid of initial schema version.
		/// </summary>
		protected Guid InitialSchemaUId { get; set; }

		#endregion

		#region Properties: internal

		internal override bool IsRegisteredElementInLog
		{
			get
			{
				return Instance.IsRegisteredElementInLog;
			}
			set
			{
				Instance.IsRegisteredElementInLog = value;
			}
		}

		internal override BaseProcessSchema BaseProcessSchema
		{
			get
			{
				return Instance.BaseProcessSchema;
			}
			set
			{
				Instance.BaseProcessSchema = value;
			}
		}

		#endregion

		#region Properties: private

		/// <summary>
		/// Key under which WritePropertiesDataToOwner stores ActiveSchemaUId and under which
		/// ApplyPropertiesFromOwner recognises it.
		/// </summary>
		internal const string ActiveSchemaUIdPropertyName = "ActiveSchemaUId";
		/// <summary>
		/// Schema UId the inner instance was actually built from. When non-empty it takes
		/// precedence over InitialSchemaUId in GetInstance; it stays empty until the first build or
		/// until a restore reads it.
		/// </summary>
		internal Guid ActiveSchemaUId { get; private set; }

		#endregion

		#region Properties: Public

		/// <summary>
		/// Identity, name and the other forwarded values belong to the inner process, so setting
		/// one before the instance exists builds it first.
		/// </summary>
		public override Guid UId
		{
			get
			{
				return Instance.UId;
			}
			set
			{
				Instance.UId = value;
			}
		}

		public override string Name
		{
			get
			{
				return Instance.Name;
			}
			set
			{
				Instance.Name = value;
			}
		}
		
		public override string Caption
		{
			get
			{
				return Instance.Caption;
			}
			set
			{
				Instance.Caption = value;
			}
		}

		public override string Type
		{
			get
			{
				return Instance.Type;
			}
			set
			{
				Instance.Type = value;
			}
		}

		public override bool SerializeToDB
		{
			get
			{
				return Instance.SerializeToDB;
			}
			set
			{
				Instance.SerializeToDB = value;
			}
		}

		public override bool IsLogging
		{
			get
			{
				return Instance.IsLogging;
			}
			set
			{
				Instance.IsLogging = value;
			}
		}

		/// <summary>
		/// Returns the inner process's owner, which InitializeOwnProperties sets to the parent
		/// given at construction.
		/// </summary>
		public override Process Owner
		{
			get
			{
				return Instance.Owner;
			}
			set
			{
				Instance.Owner = value;
			}
		}

		public override Guid SchemaElementUId
		{
			get
			{
				return Instance.SchemaElementUId;
			}
			set
			{
				Instance.SchemaElementUId = value;
			}
		}

		public override ProcessStatus Status
		{
			get
			{
				return Instance.Status;
			}
			set
			{
				Instance.Status = value;
			}
		}

		public override bool IsExecuted
		{
			get
			{
				return Instance.IsExecuted;
			}
			internal set
			{
				Instance.IsExecuted = value;
			}
		}

		public override bool ExecutionResult
		{
			get
			{
				return Instance.ExecutionResult;
			}
			internal set
			{
				Instance.ExecutionResult = value;
			}
		}

		public override int LoopCounter
		{
			get
			{
				return Instance.LoopCounter;
			}
			internal set
			{
				Instance.LoopCounter = value;
			}
		}

		public override Guid SchemaUId
		{
			get
			{
				return Instance.SchemaUId;
			}
			set
			{
				Instance.SchemaUId = value;
			}
		}

		public override Guid CreatedInSchemaUId
		{
			get
			{
				return Instance.CreatedInSchemaUId;
			}
			set
			{
				Instance.CreatedInSchemaUId = value;
			}
		}

		public override System.Collections.ObjectModel.Collection<string> PreviousFlowElements
		{
			get
			{
				return Instance.PreviousFlowElements;
			}
			set
			{
				Instance.PreviousFlowElements = value;
			}
		}

		public override EventHandler<ProcessActivityAfterEventArgs> ExecutedEventHandler
		{
			get
			{
				return Instance.ExecutedEventHandler;
			}
			set
			{
				Instance.ExecutedEventHandler = value;
			}
		}

		public override DateTime StartDate
		{
			get
			{
				return Instance.StartDate;
			}
			set
			{
				Instance.StartDate = value;
			}
		}

		public override ISchemaManager SchemaManager
		{
			get
			{
				return Instance.SchemaManager;
			}
		}

		public override string OwnerUId
		{
			get
			{
				return Instance.OwnerUId;
			}
			set
			{
				Instance.OwnerUId = value;
			}
		}
		
		/// <summary>
		/// The one property served from the proxy's own field; the setter updates only that field,
		/// which later builds and AssignInstance read.
		/// </summary>
		public override UserConnection UserConnection
		{
			get
			{
				return _userConnection;
			}
			set
			{
				_userConnection = value;
			}
		}

		public override string SchemaManagerName
		{
			get
			{
				return Instance.SchemaManagerName;
			}
			set
			{
				Instance.SchemaManagerName = value;
			}
		}

		public override Schema Schema
		{
			get
			{
				return Instance.Schema;
			}
			set
			{
				Instance.Schema = value;
			}
		}

		public override Common.IResourceStorage Storage
		{
			get
			{
				return Instance.Storage;
			}
			set
			{
				Instance.Storage = value;
			}
		}

		public override bool IsShownExecutionPage
		{
			get
			{
				return Instance.IsShownExecutionPage;
			}
			set
			{
				Instance.IsShownExecutionPage = value;
			}
		}

		public override ProcessLane ProcessLane
		{
			get
			{
				return Instance.ProcessLane;
			}
			set
			{
				Instance.ProcessLane = value;
			}
		}

		public override object Result
		{
			get
			{
				return Instance.Result;
			}
			set
			{
				Instance.Result = value;
			}
		}

		public override bool SerializeToMemory
		{
			get
			{
				return Instance.SerializeToMemory;
			}
			set
			{
				Instance.SerializeToMemory = value;
			}
		}

		public override string InstanceUId
		{
			get
			{
				return Instance.InstanceUId;
			}
		}

		public override System.Collections.ObjectModel.Collection<string> ActivatedEventElements
		{
			get
			{
				return Instance.ActivatedEventElements;
			}
		}

		public override System.Collections.ObjectModel.Collection<string> ThrowEvents
		{
			get
			{
				return Instance.ThrowEvents;
			}
		}

		public override System.Collections.Generic.Dictionary<Guid, System.Collections.ObjectModel.Collection<ProcessFlowElement>> FlowElements
		{
			get
			{
				return Instance.FlowElements;
			}
		}

		public override System.Collections.ObjectModel.Collection<ProcessFlowElement> WaitingUserTasks
		{
			get
			{
				return Instance.WaitingUserTasks;
			}
		}

		public override System.Collections.Generic.Dictionary<string, Func<object>> MetaPathParameterValues
		{
			get
			{
				return Instance.MetaPathParameterValues;
			}
		}

		public override ProcessExecutingContext InternalContext
		{
			get
			{
				return Instance.InternalContext;
			}
			set
			{
				Instance.InternalContext = value;
			}
		}

		public override bool IsEmbedded
		{
			get
			{
				return Instance.IsEmbedded;
			}
		}

		public override bool IsSaved
		{
			get
			{
				return Instance.IsSaved;
			}
			set
			{
				Instance.IsSaved = value;
			}
		}

		public override int MaxLoopCount
		{
			get
			{
				return Instance.MaxLoopCount;
			}
		}

		public override bool IsProcessExecutedBySignal
		{
			get
			{
				return Instance.IsProcessExecutedBySignal;
			}
			set
			{
				Instance.IsProcessExecutedBySignal = value;
			}
		}

		public override bool IsProcessExecutedByService
		{
			get
			{
				return Instance.IsProcessExecutedByService;
			}
			set
			{
			 	Instance.IsProcessExecutedByService = value;
			}
		}

		public override Type ProcessType
		{
			get
			{
				return Instance.ProcessType;
			}
		}

		public override ProcessSchema ProcessSchema
		{
			get
			{
				return Instance.ProcessSchema;
			}
			internal set
			{
				Instance.ProcessSchema = value;
			}
		}

		public override ProcessParameterValueProvider ParameterValueProvider
		{
			get
			{
				return Instance.ParameterValueProvider;
			}
		}

		#endregion

		#region Methods: private

		private IProcessFactory CreateProcessFactory()
		{
			// Combines the inherited ProcessServiceProvider with the proxy's own connection.
			return new ProcessFactory(ProcessServiceProvider, _userConnection);
		}

		private void CheckInitialSchemaUId()
		{
			// InitialSchemaUId has to be set before the inner instance is built; if it is empty,
			// the error is logged with the current stack trace and an InvalidObjectStateException
			// naming the concrete proxy type is thrown.
			if (InitialSchemaUId.IsEmpty())
			{
				string className = GetType().Name;
				var exception = new InvalidObjectStateException(
						new LocalizableString("Norlelia.Core",
							"ProcessEngine.SubProcess.CannotCreateInstance"), className);
				Log.Error(Environment.StackTrace, exception);
				throw exception;
			}
		}

		private Process GetInstance(bool useActiveVesion)
		{
			// The check runs even when ActiveSchemaUId is already known, so a restored proxy still
			// needs InitialSchemaUId.
			CheckInitialSchemaUId();
			var schemaManager = _userConnection.ProcessSchemaManager;
			ISchemaManagerItem<ProcessSchema> schemaItem;

			// Example: on a fresh start ActiveSchemaUId is empty, so with useActiveVesion true the
			// initial schema item is fetched and swapped for its active version; with false the
			// initial item itself is used.
			if (ActiveSchemaUId.IsEmpty())
			{
				var initialSchemaItem = schemaManager.GetItemByUId(InitialSchemaUId);
				schemaItem = useActiveVesion
					? schemaManager.GetActiveVersionItem(initialSchemaItem)
					: initialSchemaItem;
			}
			else
			{
				// After a restore ActiveSchemaUId holds the recorded version, which is used as it
				// stands whatever useActiveVesion says.
				schemaItem = schemaManager.GetItemByUId(ActiveSchemaUId);
			}

			return ProcessFactory.Create(schemaItem);
		}

		private void InitializeInstance(bool useActiveVesion)
		{
			// _instance must be assigned before InitializeOwnProperties runs, because that method
			// sets Owner and Type through the Instance getter, which would otherwise call
			// InitializeInstance again.
			_instance = GetInstance(useActiveVesion);
			// Recorded right after sellezon so that WritePropertiesDataToOwner saves the version
			// actually built, and a later restore rebuilds the same one.
			ActiveSchemaUId = _instance.SchemaUId;
			// These handlers let the proxy react to the inner process: prepare parameters before
			// it executes, re-register the proxy in the owner, and supply a replacement on
			// re-execution.
			_instance.OnBeforeExecute += InitializeBeforeExecute;
			_instance.TryActualizeOwnerState += OnTryActualizeOwnerState;
			_instance.PrepareForReexecute += InstancePrepareForReexecute;

			InitializeOwnProperties(_parentProcess);
			// Only the fresh-start path prepares the memory store here;
			// ReadPropertiesDataFromOwner passes false and prepares it itself when needed, and
			// InitializeBeforeExecute prepares it again before each execution.
			if (useActiveVesion)
			{
				Instance.InitMemoryParameterStore();
			}
		}

		private void AssignInstance(Process sourceInstance)
		{
			// Called on a newly created proxy: the Instance access builds its inner process first,
			// then the source state is copied in, the proxy's connection is set on it, and it gets
			// a fresh UId so it does not share the source's identity.
			Instance.Assign(sourceInstance);
			Instance.UserConnection = UserConnection;
			Instance.UId = Guid.NewGuid();
		}

		private void InstancePrepareForReexecute(object sender, PrepareForReexecuteEventArgs<Process> eventArgs)
		{
			Process sourceInstance = eventArgs.SourceInstance;
			// CreateFlowElementInstanceByType forwards to the inner process, which creates an
			// element of this proxy's concrete type under the same owner.
			var proxy = (SubProcessProxy)CreateFlowElementInstanceByType(GetType(), Owner);
			// The connection must be set before AssignInstance, because AssignInstance first
			// builds the inner process, and both schema lookup and factory creation read this
			// connection.
			proxy.UserConnection = UserConnection;
			proxy.AssignInstance(sourceInstance);
			// What is handed back for execution is the new proxy's inner process, not the proxy
			// itself.
			eventArgs.ExecutingInstace = proxy.Instance;
		}

		private void OnTryActualizeOwnerState(object sender, ActualizeOwnerStateEventArgs eventArgs)
		{
			// When the element was cloned, the proxy is appended to the owner's list for its
			// schema element; the owner's FlowElements must already hold a key for
			// SchemaElementUId, since the dictionary indexer throws otherwise.
			if (eventArgs.ProcessElementIsCloned)
			{
				Owner.FlowElements[SchemaElementUId].Add(this);
			}
			// Sets the owner's private field whose name is an underscore plus Name passed through
			// ToLowerCamelCase, so that field refers to this proxy rather than the inner process.
			CommonProcessUtilities.SetPrivateFieldValue("_" + Name.ToLowerCamelCase((CultureInfo)null), Owner, this);
		}

		private void InitializeBeforeExecute(object sender, EventArgs eventArgs)
		{
			// Runs whenever the inner process raises OnBeforeExecute: a fresh memory parameter
			// store is prepared first, then the derived class fills parameter values into it.
			Instance.InitMemoryParameterStore();
			InitializeParameterValues();
		}

		#endregion

		#region Methods: protected

		/// <summary>
		/// Called from InitializeInstance on every build; both setters forward to the inner
		/// process, marking it as a flow element of the given owner.
		/// </summary>
		protected virtual void InitializeOwnProperties(Process owner)
		{
			Owner = owner;
			Type = "ProcessFlowElement";
		}

		/// <summary>
		/// Hook for derived classes, called before each execution after the memory parameter store
		/// is prepared; does nothing here.
		/// </summary>
		protected virtual void InitializeParameterValues()
		{
		}

		#endregion

		#region Methods: internal

		/// <summary>
		/// Logging, status and parameter operations from here on act on the inner process, not on
		/// the proxy.
		/// </summary>
		internal override void RegisterInDB(UserConnection userConnection, ProcessStatus status,
				string errorDescription = null)
		{
			Instance.RegisterInDB(userConnection, status, errorDescription);
		}

		internal override void UpdateStatusInLog(UserConnection userConnection, ProcessStatus newStatus,
				string errorDescription = null)
		{
			Instance.UpdateStatusInLog(userConnection, newStatus, errorDescription);
		}

		internal override void UpdateOwnerStatus(UserConnection userConnection, Process owner,
				ProcessStatus status, string description = null)
		{
			Instance.UpdateOwnerStatus(userConnection, owner, status, description);
		}

		internal override void WriteErrorToProcessLog(UserConnection userConnection, string errorMessage)
		{
			Instance.WriteErrorToProcessLog(userConnection, errorMessage);
		}

		internal override void SetParameterValue(IProcessParametersMetaInfo source, ProcessSchemaParameter parameter,
				object value, object defValue)
		{
			Instance.SetParameterValue(source, parameter, value, defValue);
		}

		internal override ProcessFlowElement ForceGetProcessFlowElement(string schemaElementName)
		{
			return Instance.ForceGetProcessFlowElement(schemaElementName);
		}

		internal override void ReadSubProcessParameters(IProcessElementMetaInfo subProcessElementSchema,
				Process subProcessElementInstance)
		{
			Instance.ReadSubProcessParameters(subProcessElementSchema, subProcessElementInstance);
		}

		internal override void ActualizeProcessElement(ProcessFlowElement element)
		{
			Instance.ActualizeProcessElement(element);
		}

		internal override void ClearProcessData()
		{
			Instance.ClearProcessData();
		}

		#endregion

		#region Methods: protected

		protected internal override T GetParameterValue<T>(string parameterName)
		{
			return Instance.GetParameterValue<T>(parameterName);
		}

		protected internal override void SetParameterValue<T>(string parameterName, T value)
		{
			Instance.SetParameterValue<T>(parameterName, value);
		}

		protected internal override void SetPrivateFieldValue(string fieldName, object source, object value)
		{
			Instance.SetPrivateFieldValue(fieldName, source, value);
		}

		protected internal override void Assign(ProcessFlowElement processElement)
		{
			Instance.Assign(processElement);
		}

		protected internal override ProcessFlowElement CreateFlowElementInstanceByType(Type processElementType,
				Process process)
		{
			return Instance.CreateFlowElementInstanceByType(processElementType, process);
		}

		protected internal override bool ProcessQueue(ProcessExecutingContext context)
		{
			return Instance.ProcessQueue(context);
		}

		protected internal override void FillWaitingUserTaskCollection(ProcessFlowElement processElement)
		{
			Instance.FillWaitingUserTaskCollection(processElement);
		}

		protected internal override bool ShouldWriteFlowElementProperties(ProcessFlowElement processElement)
		{
			return Instance.ShouldWriteFlowElementProperties(processElement);
		}

		protected internal override void WriteFlowElementsProperty(DataWriter writer)
		{
			Instance.WriteFlowElementsProperty(writer);
		}

		#endregion

		#region Methods: public

		/// <summary>
		/// Reads and writes of process state all go to the inner instance; only
		/// WritePropertiesDataToOwner and ReadPropertiesDataFromOwner handle the proxy's own
		/// values.
		/// </summary>
		public override void ReadPropertiesData()
		{
			Instance.ReadPropertiesData();
		}

		public override void ReadPropertiesData(DataReader reader)
		{
			Instance.ReadPropertiesData(reader);
		}

		public override void WritePropertiesData()
		{
			Instance.WritePropertiesData();
		}

		public override void WritePropertiesData(DataWriter writer, bool shouldWriteElements)
		{
			Instance.WritePropertiesData(writer, shouldWriteElements);
		}

		/// <summary>
		/// Returns a clone of the inner process, not of the proxy.
		/// </summary>
		public override object CloneShallow()
		{
			return Instance.CloneShallow();
		}

		public override void WritePropertiesData(DataWriter writer)
		{
			Instance.WritePropertiesData(writer);
		}

		public override bool Execute(ProcessExecutingContext context)
		{
			// Execution runs in the inner process; the handlers attached in InitializeInstance
			// call back into the proxy during it.
			return Instance.Execute(context);
		}

		public override bool TryGetPerformer(out Guid performerUId)
		{
			return Instance.TryGetPerformer(out performerUId);
		}

		public override void ReadPropertiesDataFromDB(UserConnection userConnection)
		{
			Instance.ReadPropertiesDataFromDB(userConnection);
		}

		public override void ReadPropertiesDataFromMemory()
		{
			Instance.ReadPropertiesDataFromMemory();
		}

		public override void WritePropertiesDataToDB(UserConnection userConnection)
		{
			Instance.WritePropertiesDataToDB(userConnection);
		}

		public override void WritePropertiesDataToMemory()
		{
			Instance.WritePropertiesDataToMemory();
		}

		public override bool CompleteExecuting(params object[] parameters)
		{
			return Instance.CompleteExecuting(parameters);
		}

		public override void CancelExecuting(params object[] parameters)
		{
			Instance.CancelExecuting(parameters);
		}
		
		public override System.Collections.Generic.Dictionary<Guid, string> GetResultParameterAllValues(UserConnection userConnection,
				ProcessSchemaUserTask schemaUserTask)
		{
			return Instance.GetResultParameterAllValues(userConnection, schemaUserTask);
		}

		public override string GetExecutionData()
		{
			return Instance.GetExecutionData();
		}

		public override System.Collections.Generic.Dictionary<Guid, string> GetResultParameterAllowedValues()
		{
			return Instance.GetResultParameterAllowedValues();
		}

		public override string GetResultAllowedValues()
		{
			return Instance.GetResultAllowedValues();
		}

		public override string GetPropertiesData(bool shouldWriteElements)
		{
			return Instance.GetPropertiesData(shouldWriteElements);
		}

		public override string GetPropertiesData()
		{
			// Defaults to writing elements as well, then forwards through the overload above.
			return GetPropertiesData(true);
		}

		public override void ExternalExecute(ProcessActivityAfterEventArgs e)
		{
			Instance.ExternalExecute(e);
		}

		public override string SerializeToString(object value)
		{
			return Instance.SerializeToString(value);
		}

		public override T DeserializeFromString<T>(string value)
		{
			return Instance.DeserializeFromString<T>(value);
		}

		public override string GetLocalizableString(string managerName, string resourceItemName)
		{
			return Instance.GetLocalizableString(managerName, resourceItemName);
		}

		public override string ConvertToProcessDataSourceFilters(Guid entitySchemaUId, string dataSourceFilters)
		{
			return Instance.ConvertToProcessDataSourceFilters(entitySchemaUId, dataSourceFilters);
		}

		public override BaseProcessSchemaElement GetSchemaElement()
		{
			return Instance.GetSchemaElement();
		}

		public override bool GetIsReexecution()
		{
			return Instance.GetIsReexecution();
		}

		public override object GetParameterValue(ProcessSchemaParameter parameter)
		{
			return Instance.GetParameterValue(parameter);
		}

		public override void InitializeFlowElementProperties(ProcessFlowElement flowElement)
		{
			Instance.InitializeFlowElementProperties(flowElement);
		}

		public override bool Execute(ProcessFlowElement processElement, params object[] parameters)
		{
			return Instance.Execute(processElement, parameters);
		}

		public override string ConvertToProcessDataSourceFilters(ProcessActivity processActivity,
				Guid entitySchemaUId, string dataSourceFilters)
		{
			return Instance.ConvertToProcessDataSourceFilters(processActivity, entitySchemaUId, dataSourceFilters);
		}

		public override void ThrowEvent(ProcessExecutingContext context, string eventHandler)
		{
			Instance.ThrowEvent(context, eventHandler);
		}

		public override bool Execute(UserConnection userConnection)
		{
			return Instance.Execute(userConnection);
		}

		public override object GetParameterValueByMetaPath(string metaPath)
		{
			return Instance.GetParameterValueByMetaPath(metaPath);
		}

		public override bool Execute(UserConnection userConnection, string startQueueTasksItem)
		{
			return Instance.Execute(userConnection, startQueueTasksItem);
		}

		public override ProcessFlowElement FindFlowElementByUId(Guid elementUId)
		{
			return Instance.FindFlowElementByUId(elementUId);
		}

		public override ProcessFlowElement FindFlowElementByName(string name)
		{
			return Instance.FindFlowElementByName(name);
		}

		public override ProcessFlowElement FindFlowElementBySchemaElementUId(Guid schemaElementUId)
		{
			return Instance.FindFlowElementBySchemaElementUId(schemaElementUId);
		}

		public override ProcessFlowElement GetFlowElementBySchemaElementUId(Guid schemaElementUId)
		{
			return Instance.GetFlowElementBySchemaElementUId(schemaElementUId);
		}

		public override System.Collections.Generic.IEnumerable<ProcessFlowElement> GetFlowElementsByShemaElementUId(
				Guid schemaElementUId)
		{
			return Instance.GetFlowElementsByShemaElementUId(schemaElementUId);
		}

		public override void CancelExecution()
		{
			Instance.CancelExecution();
		}

		public override Process GetParentProcess()
		{
			return Instance.GetParentProcess();
		}

		public void WritePropertiesDataToOwner(DataWriter writer)
		{
			// Writes a small object, named by the proxy's Name, into the owner's data holding the
			// built version, identity, name and status, each passed together with its default.
			writer.WriteStartObject(Name);
			// Saving ActiveSchemaUId lets ReadPropertiesDataFromOwner rebuild this exact schema
			// version even if another version has become active since.
			writer.WriteValue(ActiveSchemaUIdPropertyName, ActiveSchemaUId, Guid.Empty);
			writer.WriteValue(UIdPropertyName, UId, Guid.Empty);
			writer.WriteValue(NamePropertyName, Name, string.Empty);
			writer.WriteValue(StatusPropertyName, Status, ProcessStatus.Inactive);
			writer.WriteFinishObject();
			// Example: a subprocess in Error status gets only the header object above; its own
			// full state is not written.
			if (Status != ProcessStatus.Error)
			{
				WritePropertiesData();
			}
		}

		public void ReadPropertiesDataFromOwner(DataReader ownerReader)
		{
			// UId, Name and Status are read before the inner instance exists, so they are queued
			// as actions and applied once it is built; ActiveSchemaUId is applied at once because
			// the build depends on it.
			var initActions = new System.Collections.Generic.List<Action<Process>>();
			ProcessFlowElement.ReadPropertiesData(ownerReader, reader => {
				ApplyPropertiesFromOwner(reader, initActions);
			});

			// With false, an empty ActiveSchemaUId falls back to the initial schema itself rather
			// than its active version, and no memory store is prepared yet; any instance built
			// earlier is replaced.
			InitializeInstance(false);

			var realProcessInstance = Instance;
			// Queued values are applied in the order they were read, overriding what the factory
			// gave the new instance.
			foreach (var initAction in initActions)
			{
				initAction(realProcessInstance);
			}
			
			// Full process state is reloaded from the database, or into a fresh memory parameter
			// store for processes kept in memory.
			if (SerializeToDB)
			{
				ReadPropertiesData();
			}
			else
			{
				// Prepared before ReadPropertiesData so that the in-memory read has a store to
				// use.
				Instance.InitMemoryParameterStore();
				ReadPropertiesData();
			}
		}

		private void ApplyPropertiesFromOwner(DataReader reader, System.Collections.Generic.List<Action<Process>> initActions)
		{
			// Called once per property of the owner's object; names not matched below are ignored.
			string propertyName = reader.CurrentName;
			switch (propertyName)
			{
				case UIdPropertyName:
					Guid uid = reader.GetGuidValue();
					// The value is read now, while the reader is on this property, and the
					// deferred action captures that local copy.
					initActions.Add(instance => instance.UId = uid);
					break;
				case NamePropertyName:
				// Both labels map to the instance name, so data stored under either key restores
				// it.
				case "Name": // 7.9.0 insufficient standard: component with name "Name".
					string instanceName = reader.GetStringValue();
					initActions.Add(instance => instance.Name = instanceName);
					break;
				case StatusPropertyName:
					ProcessStatus status = reader.GetEnumValue<ProcessStatus>();
					initActions.Add(instance => instance.Status = status);
					break;
				case ActiveSchemaUIdPropertyName:
					// Stored on the proxy at once rather than deferred, because InitializeInstance
					// reads it to choose which schema to build.
					ActiveSchemaUId = reader.GetGuidValue();
					break;
			}
		}

		#endregion
	}

#endregion

}
