namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Reflection;
	using Newtonsoft.Json;
	using Norlelia.Common;

	#endregion

	#region Class: Process

	/// <summary>
	/// Run-time instance of a process: its elements, the queue of elements to execute, the values
	/// of its parameters and its state.
	/// </summary>
	public class Process : ProcessActivity
	{

		#region Constants: Private

		private const string FlowElementsPropertyName = "FlowElements";

		#endregion

		#region Constants: Public

		/// <summary>
		/// Key of the identifier of the process schema in the stored data of a process.
		/// </summary>
		public const string SchemaUIdPropertyName = "SchemaUId";

		/// <summary>
		/// Key of the name of the schema manager in the stored data of a process.
		/// </summary>
		public const string SchemaManagerNamePropertyName = "SchemaManagerName";

		#endregion

		#region Fields: Private

		private static readonly Dictionary<string, object> _memoryStore = new Dictionary<string, object>();
		private readonly Dictionary<string, object> _parameterValues = new Dictionary<string, object>();
		private Dictionary<Guid, Collection<ProcessFlowElement>> _flowElements;
		private Collection<ProcessFlowElement> _waitingUserTasks;
		private Collection<string> _activatedEventElements;
		private Collection<string> _throwEvents;
		private Dictionary<string, Func<object>> _metaPathParameterValues;
		private ProcessExecutingContext _internalContext;
		private BaseProcessSchema _baseProcessSchema;

		#endregion

		#region Constructors: Protected

		protected Process() {
			UId = Guid.NewGuid();
			Status = ProcessStatus.Inactive;
		}

		#endregion

		#region Constructors: Public

		public Process(UserConnection userConnection) : this() {
			UserConnection = userConnection;
		}

		#endregion

		#region Properties: Internal

		/// <summary>
		/// Schema the process runs by.
		/// </summary>
		internal virtual BaseProcessSchema BaseProcessSchema {
			get {
				return _baseProcessSchema ?? (Schema as BaseProcessSchema);
			}
			set {
				_baseProcessSchema = value;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Identifier of the schema the class of the process was made for. Internal: the generated class of a process
		/// declares its own, which a member it sees would make it hide (CS0114, an error in the workspace build).
		/// </summary>
		internal virtual Guid InternalSchemaUId {
			get {
				return SchemaUId;
			}
		}

		/// <summary>
		/// Business process schema the process runs by, or null for a case or a campaign.
		/// </summary>
		public virtual ProcessSchema ProcessSchema {
			get {
				return BaseProcessSchema as ProcessSchema;
			}
			internal set {
				BaseProcessSchema = value;
			}
		}

		/// <summary>
		/// Schema of the process; a compiled process finds it by its schema identifier.
		/// </summary>
		public override Schema Schema {
			get => base.Schema ?? (base.Schema = _baseProcessSchema
				?? UserConnection?.ProcessSchemaManager.FindInstanceByUId(SchemaUId));
			set => base.Schema = value;
		}

		/// <summary>
		/// Type of the compiled class of the process.
		/// </summary>
		public virtual Type ProcessType {
			get {
				return GetType();
			}
		}

		/// <summary>
		/// Elements of the process, by the identifier of their schema element.
		/// </summary>
		public virtual Dictionary<Guid, Collection<ProcessFlowElement>> FlowElements {
			get {
				return _flowElements ?? (_flowElements = new Dictionary<Guid, Collection<ProcessFlowElement>>());
			}
		}

		/// <summary>
		/// User tasks the process waits for.
		/// </summary>
		public virtual Collection<ProcessFlowElement> WaitingUserTasks {
			get {
				return _waitingUserTasks ?? (_waitingUserTasks = new Collection<ProcessFlowElement>());
			}
		}

		/// <summary>
		/// Names of the catch events the process waits at.
		/// </summary>
		public virtual Collection<string> ActivatedEventElements {
			get {
				return _activatedEventElements ?? (_activatedEventElements = new Collection<string>());
			}
		}

		/// <summary>
		/// Names of the events thrown in the process.
		/// </summary>
		public virtual Collection<string> ThrowEvents {
			get {
				return _throwEvents ?? (_throwEvents = new Collection<string>());
			}
		}

		/// <summary>
		/// Getters of parameter values by meta path.
		/// </summary>
		public virtual Dictionary<string, Func<object>> MetaPathParameterValues {
			get {
				return _metaPathParameterValues ?? (_metaPathParameterValues = new Dictionary<string, Func<object>>());
			}
		}

		/// <summary>
		/// Context of the current run.
		/// </summary>
		public virtual ProcessExecutingContext InternalContext {
			get {
				return _internalContext ?? (_internalContext = new ProcessExecutingContext { Process = this });
			}
			set {
				_internalContext = value;
			}
		}

		/// <summary>
		/// Whether the page of the process is shown while it runs.
		/// </summary>
		public bool ShowExecutionPage { get; set; }

		/// <summary>
		/// Whether the process is an embedded event handler process.
		/// </summary>
		public virtual bool IsEmbedded { get; set; }

		/// <summary>
		/// Whether the state of the process has been stored.
		/// </summary>
		public virtual bool IsSaved { get; set; }

		/// <summary>
		/// How many times an element may run again.
		/// </summary>
		public virtual int MaxLoopCount { get; set; }

		/// <summary>
		/// Whether the process was started by a signal.
		/// </summary>
		public virtual bool IsProcessExecutedBySignal { get; set; }

		/// <summary>
		/// Whether the process was started by a service.
		/// </summary>
		public virtual bool IsProcessExecutedByService { get; set; }

		/// <summary>
		/// Services of the process engine.
		/// </summary>
		internal IProcessServiceProvider ProcessServiceProvider {
			get {
				return Norlelia.Core.Process.ProcessServiceProvider.GetInstance();
			}
		}

		/// <summary>
		/// Gives the values of the parameters of the process.
		/// </summary>
		public virtual ProcessParameterValueProvider ParameterValueProvider { get; set; }

		/// <summary>
		/// Gives the values that the formulas and filters of the process read: its parameters and the columns of the
		/// records that they name.
		/// </summary>
		public ProcessParameterValueProvider ValueProvider {
			get {
				InitMemoryParameterStore();
				return ParameterValueProvider;
			}
		}

		#endregion

		#region Events: Public

		/// <summary>
		/// Raised before the process starts.
		/// </summary>
		public event EventHandler OnBeforeExecute;

		/// <summary>
		/// Raised when the owner of a sub-process must take the sub-process state.
		/// </summary>
		internal event EventHandler<ActualizeOwnerStateEventArgs> TryActualizeOwnerState;

		/// <summary>
		/// Raised when a done sub-process runs again.
		/// </summary>
		internal event EventHandler<PrepareForReexecuteEventArgs<Process>> PrepareForReexecute;

		#endregion

		#region Methods: Private

		private string GetMemoryStoreKey() {
			return "Process_" + UId;
		}

		private void OnFlowElementExecuted(object sender, ProcessActivityAfterEventArgs e) {
			var element = (ProcessFlowElement)sender;
			if (element is ProcessActivity activity && !(element is Process)) {
				WaitingUserTasks.Remove(activity);
			}
		}

		#endregion

		#region Methods: Protected

		protected override bool InternalExecute(ProcessExecutingContext context) {
			context.Process = this;
			OnBeforeExecute?.Invoke(this, EventArgs.Empty);
			PrepareStart(context);
			ProcessQueue(context);
			if (WaitingUserTasks.Count > 0 && UserConnection?.IProcessEngine is ProcessEngine processEngine) {
				ProcessInteractionManager interactionManager = processEngine.InteractionManager;
				foreach (ProcessActivity userTask in WaitingUserTasks.OfType<ProcessActivity>()) {
					interactionManager.AddExecutionData(userTask.GetExecutionData());
				}
			}
			return WaitingUserTasks.Count == 0;
		}

		/// <summary>
		/// Queues the start elements of the process; the compiled class of a process overrides it.
		/// </summary>
		protected virtual void PrepareStart(ProcessExecutingContext context) {
			context.Process = this;
		}

		/// <summary>
		/// Fills <see cref="MetaPathParameterValues"/>; the compiled class of a process overrides it.
		/// </summary>
		protected virtual void InitializeMetaPathParameterValues() { }

		/// <summary>
		/// Called after the state of the elements was read from process data.
		/// </summary>
		protected virtual void CompleteApplyingFlowElementsPropertiesData() { }

		protected void RaiseTryActualizeOwnerState(bool processElementIsCloned) {
			TryActualizeOwnerState?.Invoke(this, new ActualizeOwnerStateEventArgs {
				ProcessElementIsCloned = processElementIsCloned
			});
		}

		internal void RaisePrepareForReexecute(PrepareForReexecuteEventArgs<Process> args) {
			PrepareForReexecute?.Invoke(this, args);
		}

		#endregion

		#region Methods: Internal

		internal virtual void RegisterInDB(UserConnection userConnection, ProcessStatus status, string errorDescription) {
			Status = status;
			IsSaved = true;
		}

		internal override void UpdateStatusInLog(UserConnection userConnection, ProcessStatus newStatus,
				string errorDescription = null) {
			Status = newStatus;
		}

		internal virtual void UpdateOwnerStatus(UserConnection userConnection, Process owner, ProcessStatus status,
				string description) {
			if (owner != null) {
				owner.Status = status;
			}
		}

		internal override void WriteErrorToProcessLog(UserConnection userConnection, string errorMessage) {
			base.WriteErrorToProcessLog(userConnection, errorMessage);
		}

		internal virtual void SetParameterValue(IProcessParametersMetaInfo source, ProcessSchemaParameter parameter,
				object value, object defValue) {
			_parameterValues[parameter.Name] = value ?? defValue;
		}

		internal virtual ProcessFlowElement ForceGetProcessFlowElement(string schemaElementName) {
			ProcessFlowElement element = FindFlowElementByName(schemaElementName);
			if (element == null) {
				throw new ItemNotFoundException(schemaElementName);
			}
			return element;
		}

		internal virtual void ReadSubProcessParameters(IProcessElementMetaInfo subProcessElementSchema,
				Process subProcessElementInstance) {
			foreach (ProcessSchemaParameter parameter in subProcessElementSchema.ForceGetParameters()) {
				if (subProcessElementInstance._parameterValues.TryGetValue(parameter.Name, out object value)) {
					_parameterValues[parameter.Name] = value;
				}
			}
		}

		internal virtual void ActualizeProcessElement(ProcessFlowElement element) {
			if (!FlowElements.TryGetValue(element.SchemaElementUId, out Collection<ProcessFlowElement> elements)) {
				elements = new Collection<ProcessFlowElement>();
				FlowElements[element.SchemaElementUId] = elements;
			}
			if (!elements.Contains(element)) {
				elements.Add(element);
			}
			element.Owner = this;
		}

		internal virtual void ClearProcessData() {
			_memoryStore.Remove(GetMemoryStoreKey());
			WaitingUserTasks.Clear();
			ActivatedEventElements.Clear();
		}

		internal void InitMemoryParameterStore() {
			if (ParameterValueProvider == null) {
				ParameterValueProvider = new ProcessParameterValueProvider(UserConnection, this);
			}
		}

		#endregion

		#region Methods: Protected Internal

		protected internal virtual T GetParameterValue<T>(string parameterName) {
			return _parameterValues.TryGetValue(parameterName, out object value) && value != null
				? (T)value
				: default(T);
		}

		protected internal virtual void SetParameterValue<T>(string parameterName, T value) {
			_parameterValues[parameterName] = value;
		}

		protected internal virtual void SetPrivateFieldValue(string fieldName, object source, object value) {
			CommonProcessUtilities.SetPrivateFieldValue(fieldName, source, value);
		}

		protected internal virtual void Assign(ProcessFlowElement processElement) {
			var source = processElement as Process;
			Name = processElement.Name;
			Caption = processElement.Caption;
			SchemaElementUId = processElement.SchemaElementUId;
			if (source != null) {
				foreach (KeyValuePair<string, object> pair in source._parameterValues) {
					_parameterValues[pair.Key] = pair.Value;
				}
				BaseProcessSchema = source.BaseProcessSchema;
			}
		}

		protected internal virtual ProcessFlowElement CreateFlowElementInstanceByType(Type processElementType,
				Process process) {
			ConstructorInfo constructor = processElementType.GetConstructor(new[] { typeof(UserConnection) });
			var element = constructor != null
				? (ProcessFlowElement)constructor.Invoke(new object[] { UserConnection })
				: (ProcessFlowElement)Activator.CreateInstance(processElementType, true);
			element.Owner = process;
			element.UserConnection = UserConnection;
			return element;
		}

		/// <summary>
		/// Executes the queued elements one by one until the queue is empty or an element waits.
		/// </summary>
		protected internal virtual bool ProcessQueue(ProcessExecutingContext context) {
			while (context.QueueTasks.Count > 0) {
				string elementName = context.QueueTasks.Dequeue();
				ProcessFlowElement element = FindFlowElementByName(elementName);
				if (element == null) {
					continue;
				}
				context.SenderName = elementName;
				if (!element.Execute(context)) {
					FillWaitingUserTaskCollection(element);
				}
			}
			return true;
		}

		protected internal virtual void FillWaitingUserTaskCollection(ProcessFlowElement processElement) {
			if (processElement is ProcessActivity && !WaitingUserTasks.Contains(processElement)) {
				WaitingUserTasks.Add(processElement);
				processElement.ExecutedEventHandler += OnFlowElementExecuted;
			}
		}

		protected internal virtual bool ShouldWriteFlowElementProperties(ProcessFlowElement processElement) {
			return processElement.SerializeToDB && processElement.Status != ProcessStatus.Inactive;
		}

		protected internal virtual void WriteFlowElementsProperty(DataWriter writer) {
			writer.WriteStartCollection(FlowElementsPropertyName);
			foreach (Collection<ProcessFlowElement> elements in FlowElements.Values) {
				foreach (ProcessFlowElement element in elements) {
					if (element == this || !ShouldWriteFlowElementProperties(element)) {
						continue;
					}
					writer.WriteStartObject();
					element.WritePropertiesData(writer);
					writer.WriteFinishObject();
				}
			}
			writer.WriteFinishCollection();
		}

		#endregion

		#region Methods: Public

		public override void WritePropertiesData(DataWriter writer, bool writeFlowElements = true) {
			base.WritePropertiesData(writer);
			if (writeFlowElements) {
				WriteFlowElementsProperty(writer);
			}
		}

		public override void WritePropertiesData() {
			if (SerializeToMemory || !SerializeToDB) {
				WritePropertiesDataToMemory();
			}
			if (SerializeToDB && UserConnection != null) {
				WritePropertiesDataToDB(UserConnection);
			}
		}

		public override void ReadPropertiesData() {
			ReadPropertiesDataFromMemory();
		}

		public override void ReadPropertiesData(DataReader reader) {
			base.ReadPropertiesData(reader);
			CompleteApplyingFlowElementsPropertiesData();
		}

		/// <summary>
		/// Reads the state of the process stored in the database.
		/// </summary>
		public virtual void ReadPropertiesDataFromDB(UserConnection userConnection) {
			ReadPropertiesDataFromMemory();
		}

		/// <summary>
		/// Reads the state of the process kept in memory.
		/// </summary>
		public virtual void ReadPropertiesDataFromMemory() {
			lock (_memoryStore) {
				if (_memoryStore.TryGetValue(GetMemoryStoreKey(), out object data) && data is string json) {
					using (var reader = new JsonDataReader(new System.IO.StringReader(json))) {
						reader.Read();
						reader.ReadInto();
						ReadPropertiesData(reader);
					}
				}
			}
		}

		/// <summary>
		/// Stores the state of the process in the database.
		/// </summary>
		public virtual void WritePropertiesDataToDB(UserConnection userConnection) {
			WritePropertiesDataToMemory();
			IsSaved = true;
		}

		/// <summary>
		/// Keeps the state of the process in memory.
		/// </summary>
		public virtual void WritePropertiesDataToMemory() {
			lock (_memoryStore) {
				_memoryStore[GetMemoryStoreKey()] = GetPropertiesData();
			}
		}

		/// <summary>
		/// Serializes a value of a parameter.
		/// </summary>
		public virtual string SerializeToString(object value) {
			return JsonConvert.SerializeObject(value);
		}

		/// <summary>
		/// Deserializes a value of a parameter.
		/// </summary>
		public virtual T DeserializeFromString<T>(string value) {
			return string.IsNullOrEmpty(value) ? default(T) : JsonConvert.DeserializeObject<T>(value);
		}

		/// <summary>
		/// Returns the value of a localizable string resource.
		/// </summary>
		public virtual string GetLocalizableString(string managerName, string resourceItemName) {
			return new LocalizableString(Storage, managerName, resourceItemName).Value;
		}

		/// <summary>
		/// Returns the value of a parameter of the process.
		/// </summary>
		public virtual object GetParameterValue(ProcessSchemaParameter parameter) {
			return _parameterValues.TryGetValue(parameter.Name, out object value) ? value : null;
		}

		/// <summary>
		/// Returns the value of a parameter by its meta path.
		/// </summary>
		public virtual object GetParameterValueByMetaPath(string metaPath) {
			return MetaPathParameterValues.TryGetValue(metaPath, out Func<object> getter) ? getter() : null;
		}

		/// <summary>
		/// Binds an element to the process.
		/// </summary>
		public virtual void InitializeFlowElementProperties(ProcessFlowElement flowElement) {
			flowElement.Owner = this;
			flowElement.UserConnection = UserConnection;
			ActualizeProcessElement(flowElement);
		}

		/// <summary>
		/// Completes a waiting element of the process and goes on with the queue.
		/// </summary>
		public virtual bool Execute(ProcessFlowElement processElement, params object[] parameters) {
			bool result = processElement.CompleteExecuting(parameters);
			WaitingUserTasks.Remove(processElement);
			ProcessQueue(InternalContext);
			if (Status == ProcessStatus.Running && WaitingUserTasks.Count == 0) {
				Status = ProcessStatus.Done;
			}
			return result;
		}

		/// <summary>
		/// Completes the process when the generated process reaches an end event.
		/// </summary>
		protected virtual void CompleteProcess() {
			Status = ProcessStatus.Done;
		}

		public virtual string ConvertToProcessDataSourceFilters(ProcessActivity processActivity, Guid entitySchemaUId,
				string dataSourceFilters) {
			return processActivity.ConvertToProcessDataSourceFilters(entitySchemaUId, dataSourceFilters);
		}

		/// <summary>
		/// Throws an event of the process: the elements waiting for it go on.
		/// </summary>
		public virtual void ThrowEvent(ProcessExecutingContext context, string eventHandler) {
			context.EventHandler = eventHandler;
			ThrowEvents.Add(eventHandler);
			ProcessQueue(context);
		}

		/// <summary>
		/// Starts the process.
		/// </summary>
		public virtual bool Execute(UserConnection userConnection) {
			UserConnection = userConnection;
			return Execute(InternalContext);
		}

		/// <summary>
		/// Starts the process at the given element.
		/// </summary>
		public virtual bool Execute(UserConnection userConnection, string startQueueTasksItem) {
			UserConnection = userConnection;
			InternalContext.QueueTasks.Enqueue(startQueueTasksItem);
			return Execute(InternalContext);
		}

		public virtual ProcessFlowElement FindFlowElementByUId(Guid elementUId) {
			return FlowElements.Values.SelectMany(elements => elements).FirstOrDefault(e => e.UId == elementUId);
		}

		public virtual ProcessFlowElement FindFlowElementByName(string name) {
			return FlowElements.Values.SelectMany(elements => elements).FirstOrDefault(e => e.Name == name);
		}

		public virtual ProcessFlowElement FindFlowElementBySchemaElementUId(Guid schemaElementUId) {
			return FlowElements.TryGetValue(schemaElementUId, out Collection<ProcessFlowElement> elements)
				? elements.LastOrDefault()
				: null;
		}

		public virtual ProcessFlowElement GetFlowElementBySchemaElementUId(Guid schemaElementUId) {
			ProcessFlowElement element = FindFlowElementBySchemaElementUId(schemaElementUId);
			if (element == null) {
				throw new ItemNotFoundException(schemaElementUId.ToString());
			}
			return element;
		}

		public virtual IEnumerable<ProcessFlowElement> GetFlowElementsByShemaElementUId(Guid schemaElementUId) {
			return FlowElements.TryGetValue(schemaElementUId, out Collection<ProcessFlowElement> elements)
				? elements
				: Enumerable.Empty<ProcessFlowElement>();
		}

		/// <summary>
		/// Cancels the process and the elements it waits for.
		/// </summary>
		public virtual void CancelExecution() {
			foreach (ProcessFlowElement element in WaitingUserTasks.ToList()) {
				element.CancelExecuting();
			}
			WaitingUserTasks.Clear();
			InternalContext.QueueTasks.Clear();
			Status = ProcessStatus.Cancelled;
		}

		/// <summary>
		/// Cancels the process; its data is cleared unless the cancellation options say it is kept.
		/// </summary>
		public override void CancelExecuting(params object[] parameters) {
			bool mustKeepProcessData = parameters != null && parameters.OfType<CancelProcessExecutingEventArgs>()
				.Any(args => args.MustKeepProcessData);
			CancelExecution();
			if (!mustKeepProcessData) {
				ClearProcessData();
			}
		}

		/// <summary>
		/// Returns the process that started this one as a sub-process.
		/// </summary>
		public virtual Process GetParentProcess() {
			return Owner;
		}

		#endregion

	}

	#endregion

}
