namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.IO;
	using System.Text;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessFlowElement

	/// <summary>
	/// Run-time element of a process (event, task, gateway, the process itself): it is executed
	/// from the queue of its process, and its state can be written to and read from process data.
	/// </summary>
	public class ProcessFlowElement
	{

		#region Constants: Private

		private const string IsExecutedPropertyName = "IsExecuted";
		private const string ExecutionResultPropertyName = "ExecutionResult";
		private const string LoopCounterPropertyName = "LoopCounter";
		private const string StartDatePropertyName = "StartDate";

		#endregion

		#region Constants: Protected

		/// <summary>
		/// Keys of the identity and state of the element in process data.
		/// </summary>
		protected const string UIdPropertyName = "PE1";
		protected const string NamePropertyName = "PE2";
		protected const string StatusPropertyName = "PE3";

		#endregion

		#region Fields: Protected

		/// <summary>
		/// Logger of the process engine.
		/// </summary>
		protected static readonly global::Common.Logging.ILog Log = global::Common.Logging.LogManager.GetLogger("Process");

		#endregion

		#region Fields: Private

		private Collection<string> _previousFlowElements;
		private string _ownerUId;

		#endregion

		#region Constructors: Public

		public ProcessFlowElement() {
			SerializeToDB = true;
			IsLogging = true;
		}

		#endregion

		#region Properties: Internal

		/// <summary>
		/// Whether the element is written in the process log.
		/// </summary>
		internal virtual bool IsRegisteredElementInLog { get; set; }

		#endregion

		#region Properties: Public

		/// <summary>
		/// Identifier of the element instance.
		/// </summary>
		public virtual Guid UId { get; set; }

		/// <summary>
		/// Name of the element (the name of its schema element).
		/// </summary>
		public virtual string Name { get; set; }

		/// <summary>
		/// Caption of the element.
		/// </summary>
		public virtual string Caption { get; set; }

		/// <summary>
		/// Name of the type of the element.
		/// </summary>
		public virtual string Type { get; set; }

		/// <summary>
		/// Whether the state of the element is stored in the database.
		/// </summary>
		public virtual bool SerializeToDB { get; set; }

		/// <summary>
		/// Whether the element is logged.
		/// </summary>
		public virtual bool IsLogging { get; set; }

		/// <summary>
		/// The process the element belongs to.
		/// </summary>
		public virtual Process Owner { get; set; }

		/// <summary>
		/// Identifier of the owner process, as text.
		/// </summary>
		public virtual string OwnerUId {
			get {
				return _ownerUId ?? (Owner == null ? string.Empty : Owner.UId.ToString());
			}
			set {
				_ownerUId = value;
			}
		}

		/// <summary>
		/// Identifier of the instance, as text.
		/// </summary>
		public virtual string InstanceUId {
			get {
				return UId.ToString();
			}
		}

		/// <summary>
		/// Identifier of the schema element the element was made from.
		/// </summary>
		public virtual Guid SchemaElementUId { get; set; }

		/// <summary>
		/// Identifier of the schema the element was made from.
		/// </summary>
		public virtual Guid SchemaUId { get; set; }

		/// <summary>
		/// Identifier of the schema in which the schema element was created.
		/// </summary>
		public virtual Guid CreatedInSchemaUId { get; set; }

		/// <summary>
		/// State of the element.
		/// </summary>
		public virtual ProcessStatus Status { get; set; }

		/// <summary>
		/// Whether the element has been executed.
		/// </summary>
		public virtual bool IsExecuted { get; internal set; }

		/// <summary>
		/// Result of the last execution.
		/// </summary>
		public virtual bool ExecutionResult { get; internal set; }

		/// <summary>
		/// How many times the element was executed.
		/// </summary>
		public virtual int LoopCounter { get; internal set; }

		/// <summary>
		/// When the element was last started.
		/// </summary>
		public virtual DateTime StartDate { get; set; }

		/// <summary>
		/// Names of the elements executed before this one.
		/// </summary>
		public virtual Collection<string> PreviousFlowElements {
			get {
				return _previousFlowElements ?? (_previousFlowElements = new Collection<string>());
			}
			set {
				_previousFlowElements = value;
			}
		}

		/// <summary>
		/// Handler called after the element was executed.
		/// </summary>
		public virtual EventHandler<ProcessActivityAfterEventArgs> ExecutedEventHandler { get; set; }

		/// <summary>
		/// User connection the element runs under.
		/// </summary>
		public virtual UserConnection UserConnection { get; set; }

		/// <summary>
		/// Whether the element is a process.
		/// </summary>
		public bool IsProcess {
			get {
				return this is Process;
			}
		}

		/// <summary>
		/// Whether the process runs in the flow engine (interpreted).
		/// </summary>
		public bool UseFlowEngineMode { get; set; }

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Does the work of the element.
		/// </summary>
		protected virtual bool InternalExecute(ProcessExecutingContext context) {
			return true;
		}

		/// <summary>
		/// Called after <see cref="InternalExecute"/>.
		/// </summary>
		protected virtual void AfterInternalExecute() { }

		/// <summary>
		/// Reads one value of the element state.
		/// </summary>
		protected virtual void ApplyPropertiesDataValues(DataReader reader) {
			switch (reader.CurrentName) {
				case UIdPropertyName:
					UId = reader.GetGuidValue();
					break;
				case NamePropertyName:
					Name = reader.GetStringValue();
					break;
				case StatusPropertyName:
					Status = reader.GetEnumValue<ProcessStatus>();
					break;
				case IsExecutedPropertyName:
					IsExecuted = reader.GetBoolValue();
					break;
				case ExecutionResultPropertyName:
					ExecutionResult = reader.GetBoolValue();
					break;
				case LoopCounterPropertyName:
					LoopCounter = reader.GetIntValue();
					break;
				case StartDatePropertyName:
					StartDate = reader.GetDateTimeValue();
					break;
			}
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Writes the state of the element into the process log.
		/// </summary>
		internal virtual void UpdateStatusInLog(UserConnection userConnection, ProcessStatus newStatus,
				string errorDescription = null) {
			Status = newStatus;
		}

		/// <summary>
		/// Writes an error of the element into the process log.
		/// </summary>
		internal virtual void WriteErrorToProcessLog(UserConnection userConnection, string errorMessage) {
			Log.Error(errorMessage);
			UpdateStatusInLog(userConnection, ProcessStatus.Error, errorMessage);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Reads the values of an object of process data one by one with <paramref name="applyValue"/>.
		/// </summary>
		public static void ReadPropertiesData(DataReader reader, Action<DataReader> applyValue) {
			while (!string.IsNullOrEmpty(reader.CurrentName)) {
				applyValue(reader);
				reader.Read();
			}
		}

		/// <summary>
		/// Executes the element: runs its work, marks it done and calls
		/// <see cref="ExecutedEventHandler"/>.
		/// </summary>
		public virtual bool Execute(ProcessExecutingContext context) {
			Status = ProcessStatus.Running;
			StartDate = DateTime.UtcNow;
			LoopCounter++;
			ExecutionResult = InternalExecute(context);
			AfterInternalExecute();
			IsExecuted = true;
			if (ExecutionResult && Status == ProcessStatus.Running) {
				Status = ProcessStatus.Done;
			}
			if (ExecutionResult) {
				ExecutedEventHandler?.Invoke(this, new ProcessActivityAfterEventArgs(this, context, ExecutionResult));
			}
			return ExecutionResult;
		}

		/// <summary>
		/// Completes an element that waited (a user task): marks it done and calls
		/// <see cref="ExecutedEventHandler"/>.
		/// </summary>
		public virtual bool CompleteExecuting(params object[] parameters) {
			ExecutionResult = true;
			IsExecuted = true;
			Status = ProcessStatus.Done;
			ExecutedEventHandler?.Invoke(this, new ProcessActivityAfterEventArgs(this));
			return true;
		}

		/// <summary>
		/// Cancels an element that waited.
		/// </summary>
		public virtual void CancelExecuting(params object[] parameters) {
			Status = ProcessStatus.Cancelled;
		}

		/// <summary>
		/// Gets the performer of the element, if it has one.
		/// </summary>
		public virtual bool TryGetPerformer(out Guid performerUId) {
			performerUId = Guid.Empty;
			return false;
		}

		/// <summary>
		/// Writes the state of the element.
		/// </summary>
		public virtual void WritePropertiesData(DataWriter writer) {
			writer.WriteValue(UIdPropertyName, UId, Guid.Empty);
			writer.WriteValue(NamePropertyName, Name, string.Empty);
			writer.WriteValue(StatusPropertyName, Status, ProcessStatus.Inactive);
			writer.WriteValue(IsExecutedPropertyName, IsExecuted, false);
			writer.WriteValue(ExecutionResultPropertyName, ExecutionResult, false);
			writer.WriteValue(LoopCounterPropertyName, LoopCounter, 0);
			writer.WriteValue(StartDatePropertyName, StartDate, DateTime.MinValue);
		}

		/// <summary>
		/// Writes the state of the element; <paramref name="writeFlowElements"/> tells a process
		/// whether to write its elements too.
		/// </summary>
		public virtual void WritePropertiesData(DataWriter writer, bool writeFlowElements = true) {
			WritePropertiesData(writer);
		}

		/// <summary>
		/// Stores the state of the element with its process.
		/// </summary>
		public virtual void WritePropertiesData() {
			Owner?.WritePropertiesData();
		}

		/// <summary>
		/// Reads the state of the element.
		/// </summary>
		public virtual void ReadPropertiesData(DataReader reader) {
			ReadPropertiesData(reader, ApplyPropertiesDataValues);
		}

		/// <summary>
		/// Reads the stored state of the element.
		/// </summary>
		public virtual void ReadPropertiesData() { }

		/// <summary>
		/// Returns the state of the element as JSON.
		/// </summary>
		public virtual string GetPropertiesData(bool writeFlowElements = true) {
			var sb = new StringBuilder();
			var settings = new JsonDataWriterSettings {
				WriteDefValues = false
			};
			// The writer opens the object itself and closes it when disposed.
			using (var writer = new JsonDataWriter(settings, new StringWriter(sb))) {
				WritePropertiesData(writer, writeFlowElements);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns the state of the element as JSON.
		/// </summary>
		public virtual string GetPropertiesData() {
			return GetPropertiesData(true);
		}

		/// <summary>
		/// Returns a copy that shares the referenced objects.
		/// </summary>
		public virtual object CloneShallow() {
			return MemberwiseClone();
		}

		#endregion

	}

	#endregion

}
