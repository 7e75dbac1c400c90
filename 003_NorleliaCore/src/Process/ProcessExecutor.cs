namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using global::Common.Logging;
	using Norlelia.Common;

	/// <summary>
	/// The business-process executor. 
	/// </summary>
	internal class ProcessExecutor : IProcessExecutor
	{

		#region Fields: Private

		private const string CoreResourceManagerName = "Norlelia.Core";
		private readonly bool _useSpecifiedVersion;

		#endregion

		#region Fields : Private

		/// <summary>
		/// Created on first use, so constructing an executor does not touch the logging setup.
		/// </summary>
		private readonly Lazy<ILog> _log = new Lazy<ILog>(() => LogManager.GetLogger("Process"));

		#endregion

		#region Constructors : Public

		public ProcessExecutor(UserConnection userConnection) {
			UserConnection = userConnection;
			// False means the locator swaps the matched item for its active version; only the
			// two-argument constructor can turn this off.
			_useSpecifiedVersion = false;
		}
		
		/// <summary>
		/// When useDirectProcess is true, the item matched by name, caption or identifier runs as
		/// found instead of being replaced by its active version.
		/// </summary>
		public ProcessExecutor(UserConnection userConnection, bool useDirectProcess) : this(userConnection) {
			_useSpecifiedVersion = useDirectProcess;
		}

		#endregion

		#region Properties : Private

		private ProcessSchemaManager ProcessSchemaManager {
			get => UserConnection.ProcessSchemaManager;
		}

		private ILog Log {
			get { return _log.Value; }
		}

		#endregion

		#region Properties: Protected

		protected UserConnection UserConnection {
			get;
			private set;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Decides per schema item whether a run goes through the interpreting flow engine or
		/// through a compiled process class.
		/// </summary>
		private bool GetCanUseFlowEngine(ISchemaManagerItem<ProcessSchema> managerItem) {
			return ProcessSchemaManager.GetCanUseFlowEngine(UserConnection, managerItem);
		}

		private ProcessDescriptor ExecuteFlowProcess(ProcessSchema processSchema,
				IReadOnlyDictionary<string, string> parameterValues, IProcessParameterValuesReceiver valuesReceiver = null) {
			var engine = CreateFlowEngine();
			// A caller's Dictionary is passed on as is, so it is not copied; any other read-only
			// dictionary is copied into a new Dictionary.
			var parametersToPass = parameterValues as Dictionary<string, string>;
			// An empty or null input leaves parametersToPass null or empty, and the engine
			// receives that.
			if (parametersToPass.IsNullOrEmpty() && !parameterValues.IsNullOrEmpty()) {
				parametersToPass = new Dictionary<string, string>();
				foreach (var pair in parameterValues) {
					parametersToPass[pair.Key] = pair.Value;
				}
			}
			ProcessDescriptor descriptor = engine.RunProcess(processSchema, parametersToPass);
			// The receiver reads parameter values after the run, from the process the engine ran, so
			// a typed result is the process output; a parameter left without a value gives its type's
			// default value.
			if (valuesReceiver != null) {
				ProcessParameterValueProvider valueProvider = ProcessServiceProvider.GetInstance()
					.FlowEngineStateService.GetProcessComponentSet(descriptor.UId).ParameterValueProvider;
				valuesReceiver.Receive(processSchema, (parameter) => valueProvider.GetParameterValue(
					new ProcessParameterMapInfo(parameter.UId.ToString()), false) ?? parameter.DataValueType.DefValue);
			}
			return descriptor;
		}

		private void ExecuteCompiledProcess(Process process, IReadOnlyDictionary<string, string> parameterValues,
				IProcessParameterValuesReceiver valuesReceiver = null) {
			// Parameters are matched to the compiled process's properties by name, with case and
			// spelling exactly as the keys are written.
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(process);
			if (!parameterValues.IsNullOrEmpty()) {
				foreach (KeyValuePair<string, string> pair in parameterValues) {
					PropertyDescriptor property = properties[pair.Key];
					// A key with no matching property is logged as a warning and skipped, so a
					// misspelled parameter does not stop the run.
					if (property == null) {
						Log.WarnFormat(new LocalizableString(CoreResourceManagerName,
							"ProcessEngine.Exception.ParameterNotFoundBy.Name"), pair.Key, process.Name);
						continue;
					}
					// Converts the string to the property's type, so a value such as "42" becomes
					// an int when the property is Int32.
					object value = DataTypeUtilities.ValueAsType(pair.Value, property.PropertyType);
					property.SetValue(process, value);
				}
			}
			// Parameters must be set before Execute runs; values are read back only after the run,
			// so the receiver sees the output values.
			process.Execute(UserConnection);
			if (valuesReceiver == null) {
				return;
			}
			valuesReceiver.Receive(process.ProcessSchema,
				(parameter) => {
					ReflectionUtilities.TryGetPropertyValue(process, parameter.Name, out var parameterValue);
					return parameterValue;
				});
		}

		private ProcessDescriptor RunProcessByLocator(
				IBaseProcessSchemaLocator<ProcessSchema> locator, IReadOnlyDictionary<string, string> parameterValues,
				IProcessParameterValuesReceiver valuesReceiver = null) {
			ProcessSchemaManager processSchemaManager = ProcessSchemaManager;
			var managerItem = locator.GetSchemaManagerItem();
			// Both branches return a descriptor; the compiled branch builds it from the process's
			// identifier and final status.
			if (GetCanUseFlowEngine(managerItem)) {
				// A flow-engine run needs the schema loaded from metadata, and a missing schema is
				// reported by identifier, even when the lookup was by name or caption.
				ProcessSchema processSchema = processSchemaManager.FindInstanceFromMetaData(managerItem.UId);
				if (processSchema == null) {
					throw new ItemNotFoundException(GetMessageProcessSchemaNotFoundByUId(managerItem.UId));
				}
				return ExecuteFlowProcess(processSchema, parameterValues, valuesReceiver);
			}
			Process process = GetCompiledProcess(managerItem);
			ExecuteCompiledProcess(process, parameterValues, valuesReceiver);
			return new ProcessDescriptor {
				UId = process.UId,
				ProcessStatus = process.Status
			};
		}

		private string GetSchemaCaption(ISchemaManagerItem<ProcessSchema> managerItem) {
			string caption = managerItem.Caption;
			// The name is the fallback, so messages never show an empty caption.
			if (caption.IsNullOrEmpty()) {
				caption = managerItem.Name;
			}

			return caption;
		}

		private Process GetCompiledProcess(ISchemaManagerItem<ProcessSchema> managerItem) {
			ProcessSchemaManager processSchemaManager = ProcessSchemaManager;
			// The schema instance is loaded lazily and reuses the manager's compiled assembly when
			// it has one; otherwise null is passed.
			if (managerItem.SafeInstance == null) {
				System.Reflection.Assembly assembly =
					processSchemaManager.IsAssemblyInitialized ? processSchemaManager.Assembly : null;
				managerItem.Instance = (ProcessSchema)processSchemaManager.InitializeSafeSchema(managerItem, assembly);
			}
			// A null instance means no compiled class exists: invalid elements are reported first,
			// and a schema with no invalid elements is reported as not published.
			if (managerItem.Instance == null) {
				Guid uId = managerItem.UId;
				var invalidElementNames = ProcessSchemaManager.GetInstanceFromMetaData(uId).GetInvalidElementNames();
				if (invalidElementNames.IsNotEmpty()) {
					throw new ProcessSchemaNotValidException(invalidElementNames);
				}
				throw new ProcessSchemaIsNotPublishedException(GetSchemaCaption(managerItem));
			}
			// A disabled schema is rejected before any process object is created.
			if (!managerItem.Instance.Enabled) {
				throw new ProcessSchemaIsNotEnabledException(GetSchemaCaption(managerItem));
			}
			Process process;
			try {
				process = managerItem.Instance.CreateProcess(UserConnection);
			} catch (NotImplementedException) {
				throw new ProcessSchemaIsNotPublishedException(GetSchemaCaption(managerItem));
			}
			return process;
		}

		private Predicate<ISchemaManagerItem<ProcessSchema>> GetProcessLocatorCaptionPredicate(string caption) {
			// Compares the caption's string form exactly, so a match is sensitive to case and
			// depends on the localized text.
			return item => item != null && item.Caption != null && item.Caption.ToString() == caption;
		}

		private Predicate<ISchemaManagerItem<ProcessSchema>> GetProcessLocatorNamePredicate(string name) {
			return item => item != null && item.Name == name;
		}

		private Predicate<ISchemaManagerItem<ProcessSchema>> GetProcessLocatorUIdPredicate(Guid uId) {
			return item => item != null && item.UId == uId;
		}

		private string GetMessageProcessSchemaNotFoundByName(string schemaName) {
			return string.Format(new LocalizableString(CoreResourceManagerName,
				"ProcessEngine.Exception.ProcessSchemaNotFoundBy.Name"), schemaName);
		}

		private string GetMessageProcessSchemaNotFoundByCaption(string schemaCaption) {
			return string.Format(new LocalizableString(CoreResourceManagerName,
				"ProcessEngine.Exception.ProcessSchemaNotFoundBy.Caption"), schemaCaption);
		}

		private string GetMessageProcessSchemaNotFoundByUId(Guid schemUId) {
			return string.Format(new LocalizableString(CoreResourceManagerName,
				"ProcessEngine.Exception.ProcessSchemaNotFoundBy.UId"), schemUId);
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Virtual so that a derived executor can supply its own engine.
		/// </summary>
		protected virtual FlowEngine CreateFlowEngine() {
			return new FlowEngine(UserConnection);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Executes the process by its name.
		/// </summary>
		/// <param name="processSchemaName">Name of the business process schema.</param>
		/// <param name="parameterValues">Process-schema parameters values.</param>
		/// <exception cref="ItemNotFoundException">The process schema is not found.</exception>
		public ProcessDescriptor Execute(string processSchemaName,
			IReadOnlyDictionary<string, string> parameterValues = null) {
			// The message is built before the lookup, because the locator throws it as is when no
			// item matches.
			string exceptionMessage = GetMessageProcessSchemaNotFoundByName(processSchemaName);
			var locator = new BaseProcessSchemaLocator<ProcessSchema>(
				ProcessSchemaManager, GetProcessLocatorNamePredicate(processSchemaName), exceptionMessage, _useSpecifiedVersion);
			return RunProcessByLocator(locator, parameterValues);
		}

		/// <summary>
		/// Executes the process by its name with result.
		/// </summary>
		/// <typeparam name="TResult">The type of the process result.</typeparam>
		/// <param name="processSchemaName">Name of the business process schema.</param>
		/// <param name="resultParameterName">Name of the process result parameter.</param>
		/// <param name="parameterValues">Process-schema parameters values.</param>
		/// <exception cref="ItemNotFoundException">The process schema is not found.</exception>
		public TResult Execute<TResult>(string processSchemaName, string resultParameterName,
			IReadOnlyDictionary<string, string> parameterValues = null) {
			var valuesReceiver = new SingleProcessParameterValueReceiver<TResult>(resultParameterName);
			string exceptionMessage = GetMessageProcessSchemaNotFoundByName(processSchemaName);
			var locator = new BaseProcessSchemaLocator<ProcessSchema>(
				ProcessSchemaManager, GetProcessLocatorNamePredicate(processSchemaName), exceptionMessage, _useSpecifiedVersion);
			// The result comes from the receiver; the descriptor returned here is not used.
			RunProcessByLocator(locator, parameterValues, valuesReceiver);
			return valuesReceiver.ReceivedValue;
		}

		/// <summary>
		/// Executes the process by its caption.
		/// </summary>
		/// <param name="processSchemaCaption">Caption of the business process schema.</param>
		/// <param name="parameterValues">Process-schema parameters values.</param>
		/// <exception cref="ItemNotFoundException">The process schema is not found.</exception>
		public ProcessDescriptor ExecuteByCaption(string processSchemaCaption,
			IReadOnlyDictionary<string, string> parameterValues = null) {
			string exceptionMessage = GetMessageProcessSchemaNotFoundByCaption(processSchemaCaption);
			var locator = new BaseProcessSchemaLocator<ProcessSchema>(
				ProcessSchemaManager, GetProcessLocatorCaptionPredicate(processSchemaCaption), exceptionMessage, _useSpecifiedVersion);
			return RunProcessByLocator(locator, parameterValues);
		}

		/// <summary>
		/// Executes the process by its caption with result.
		/// </summary>
		/// <typeparam name="TResult">The type of the process result.</typeparam>
		/// <param name="processSchemaCaption">Caption of the business process schema.</param>
		/// <param name="resultParameterName">Name of the process result parameter.</param>
		/// <param name="parameterValues">Process-schema parameters values.</param>
		/// <exception cref="ItemNotFoundException">The process schema is not found.</exception>
		public TResult ExecuteByCaption<TResult>(string processSchemaCaption, string resultParameterName,
			IReadOnlyDictionary<string, string> parameterValues = null) {
			var valuesReceiver = new SingleProcessParameterValueReceiver<TResult>(resultParameterName);
			string exceptionMessage = GetMessageProcessSchemaNotFoundByCaption(processSchemaCaption);
			var locator = new BaseProcessSchemaLocator<ProcessSchema>(
				ProcessSchemaManager, GetProcessLocatorCaptionPredicate(processSchemaCaption), exceptionMessage, _useSpecifiedVersion);
			RunProcessByLocator(locator, parameterValues, valuesReceiver);
			return valuesReceiver.ReceivedValue;
		}

		/// <summary>
		/// Executes the process by identifier.
		/// </summary>
		/// <param name="processSchemaUId">Unigue identifier of the business process schema.</param>
		/// <param name="parameterValues">Process-schema parameters values.</param>
		/// <exception cref="ItemNotFoundException">The process schema is not found.</exception>
		public ProcessDescriptor Execute(Guid processSchemaUId,
			IReadOnlyDictionary<string, string> parameterValues = null) {
			string exceptionMessage = GetMessageProcessSchemaNotFoundByUId(processSchemaUId);
			var locator = new BaseProcessSchemaLocator<ProcessSchema>(
				ProcessSchemaManager, GetProcessLocatorUIdPredicate(processSchemaUId), exceptionMessage, _useSpecifiedVersion);
			return RunProcessByLocator(locator, parameterValues);
		}

		/// <summary>
		/// Executes the process by identifier with result.
		/// </summary>
		/// <typeparam name="TResult">The type of the process result.</typeparam>
		/// <param name="processSchemaUId">Unigue identifier of the business process schema.</param>
		/// <param name="resultParameterName">Name of the process result parameter.</param>
		/// <param name="parameterValues">Process-schema parameters values.</param>
		/// <exception cref="ItemNotFoundException">The process schema is not found.</exception>
		public TResult Execute<TResult>(Guid processSchemaUId, string resultParameterName,
			IReadOnlyDictionary<string, string> parameterValues = null) {
			var valuesReceiver = new SingleProcessParameterValueReceiver<TResult>(resultParameterName);
			string exceptionMessage = GetMessageProcessSchemaNotFoundByUId(processSchemaUId);
			var locator = new BaseProcessSchemaLocator<ProcessSchema>(
				ProcessSchemaManager, GetProcessLocatorUIdPredicate(processSchemaUId), exceptionMessage, _useSpecifiedVersion);
			RunProcessByLocator(locator, parameterValues, valuesReceiver);
			return valuesReceiver.ReceivedValue;
		}

		#endregion

		#region Inner class: Private

		/// <summary>
		/// Provides methods for getting design item (<see cref="ISchemaManagerItem{TSchema}"/>)
		/// by specified TSchema value.
		/// </summary>
		/// <typeparam name="TSchema">Design item type.</typeparam>
		internal class BaseProcessSchemaLocator<TSchema> : IBaseProcessSchemaLocator<TSchema>
			where TSchema : BaseProcessSchema, ISchemaManagerSchema<TSchema>, IManagerItemInstance, ICloneable
		{

			#region Constructors : Public

			/// <summary>
			/// Initializes a new instance of the <see cref="BaseProcessSchemaLocator{TSchema}"/> class.
			/// </summary>
			/// <param name="manager">Design item manager.</param>
			/// <param name="locator">Lookup expression for find design item.</param>
			/// <param name="errorMessage">The message of the exception that is thrown when a design item not found.</param>
			/// <param name="useSpecifiedVersion">Use specified version of the process or the active.</param>
			/// <exception cref="ArgumentNullException">The Manager or Locator value is empty.</exception>
			public BaseProcessSchemaLocator(BaseProcessSchemaManager<TSchema> manager,
					Predicate<ISchemaManagerItem<TSchema>> locator, string errorMessage, bool useSpecifiedVersion) {
				ValidateUtilities.CheckArgumentNull(manager, "manager");
				// The locator argument is reported under the name "key" when it is null.
				ValidateUtilities.CheckArgumentNull(locator, "key");
				_manager = manager;
				_locator = locator;
				_errorMessage = errorMessage;
				_useSpecifiedVersion = useSpecifiedVersion;
			}

			#endregion

			#region Methods: Public

			public ISchemaManagerItem<TSchema> GetSchemaManagerItem() {
				// A missing item throws here, so callers never receive null.
				var managerItem = _manager.FindItem(_locator);
				if (managerItem == null) {
					throw new ItemNotFoundException(_errorMessage);
				}
				// By default the matched item is replaced by its active version, so a name or
				// identifier that points to an older version still runs the current one.
				return (!_useSpecifiedVersion) ? _manager.GetActiveVersionItem(managerItem) : managerItem;
			}

			#endregion

			#region Fields: Private

			private readonly bool _useSpecifiedVersion;
			private readonly Predicate<ISchemaManagerItem<TSchema>> _locator;
			private readonly string _errorMessage;
			private readonly BaseProcessSchemaManager<TSchema> _manager;

			#endregion
		}

		/// <summary>
		/// Represents the locator of a process schema design item.
		/// </summary>
		internal interface IBaseProcessSchemaLocator<TSchema>
			where TSchema : BaseProcessSchema, ISchemaManagerSchema<TSchema>, IManagerItemInstance, ICloneable
		{
			ISchemaManagerItem<TSchema> GetSchemaManagerItem();
		}

		/// <summary>
		/// Receives the value of a single process parameter.
		/// </summary>
		private class SingleProcessParameterValueReceiver<T> : IProcessParameterValuesReceiver
		{
			public T ReceivedValue { get { return _parameterValue; } }

			/// <summary>
			/// The requested parameter is looked up by name in the schema; the value is then cast
			/// straight to T, so a mismatched type throws InvalidCastException.
			/// </summary>
			public void Receive(ProcessSchema processSchema, Func<ProcessSchemaParameter, object> valueGetterFunction) {
				ProcessSchemaParameter processSchemaParameter = processSchema.Parameters
					.GetByName(_requestedParameterName);
				// Each call overwrites the stored value; only the last call counts.
				_parameterValue = (T)valueGetterFunction(processSchemaParameter);
			}

			private T _parameterValue;
			private readonly string _requestedParameterName;

			public SingleProcessParameterValueReceiver(string requestedParameterName) {
				_requestedParameterName = requestedParameterName;
			}
		}

		#region Inner interfaces
		private interface IProcessParameterValuesReceiver
		{
			void Receive(ProcessSchema processSchema, Func<ProcessSchemaParameter, object> valueGetterFunction);
		}
		#endregion

		#endregion

	}

}
