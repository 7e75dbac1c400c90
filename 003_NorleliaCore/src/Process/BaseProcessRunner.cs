namespace Norlelia.Core.Process
{
	#region Using

	using global::Common.Logging;
	using Norlelia.Common;

	#endregion

	///<summary>
	/// Представляет базовую реализацию сущности, выполняющий метасхему процесса.
	///</summary>
	internal abstract class BaseProcessRunner : IProcessRunner
	{
		#region Fields: Private

		/// <summary>
		/// The logger is keyed to ProcessEngine, so runner messages appear under the engine's log
		/// category.
		/// </summary>
		private static readonly ILog _log = LogManager.GetLogger(typeof(ProcessEngine));
		private readonly FlowEngine _flowEngine;

		#endregion

		#region Constructors: Protected

		protected BaseProcessRunner(UserConnection userConnection, ProcessRunnerSettings settings) {
			UserConnection = userConnection;
			ValidateUtilities.CheckArgumentNull(settings, "settings");
			// Settings are cloned so later changes by the caller do not reach this runner.
			Settings = (ProcessRunnerSettings)settings.Clone();
		}

		protected BaseProcessRunner(UserConnection userConnection, ProcessRunnerSettings settings,
				FlowEngine flowEngine)
			: this(userConnection, settings) {
			_flowEngine = flowEngine;
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Пользовательское подключение.
		/// </summary>
		protected UserConnection UserConnection {
			get;
			set;
		}

		/// <summary>
		/// Схема процесса.
		/// </summary>
		protected BaseProcessSchema Schema {
			get;
			set;
		}
		protected ProcessRunnerSettings Settings {
			get;
			set;
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Falls back to the name when the caption is null or empty; a null schema yields an empty
		/// string.
		/// </summary>
		protected static string GetSchemaDisplayValue(Schema schema) {
			if (schema == null) {
				return string.Empty;
			}
			string result = schema.Caption;
			if (StringUtilities.IsNullOrEmpty(result)) {
				return schema.Name;
			}
			return result;
		}

		/// <summary>
		/// Записывает информационное сообщение об отсутствии активной версии схемы процесса при ее запуске.
		/// </summary>
		protected static void WriteLogMessageWhenSchemaIsDisabled(Schema schema) {
			string schemaName = GetSchemaDisplayValue(schema);
			var template = new LocalizableString("Norlelia.Core", "ProcessEngine.Exception.ProcessSchemaDisabled.ProcessName");
			_log.DebugFormat(template, schemaName);
		}

		/// <summary>
		/// Создает экземпляр механизма потоков управления.
		/// </summary>
		/// <returns>Экземпляр механизма потоков управления.</returns>
		protected FlowEngine CreateFlowEngine() {
			// A flow engine passed to the constructor is reused on every call; otherwise a new one
			// is created each time.
			return _flowEngine ?? new FlowEngine(UserConnection);
		}

		/// <summary>
		/// Проверяет коректность схемы.
		/// </summary>
		/// <param name="schema">Схема.</param>
		/// <exception cref="ProcessSchemaIsNotEnabledException">Схема выключена.</exception>
		protected void Validate(BaseProcessSchema schema) {
			// Only the enabled flag is checked here; invalid elements are checked by the schema's
			// Verify.
			if (!schema.GetIsEnabled()) {
				string processName = GetSchemaDisplayValue(schema);
				throw new ProcessSchemaIsNotEnabledException(processName);
			}
		}

		protected bool GetIsEnabled() {
			// Schema must be set before this is called.
			return Schema.GetIsEnabled();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Создает экземпляр процесса.
		/// </summary>
		/// <returns>Экземпляр процесса.</returns>
		public abstract Process CreateProcess();

		/// <summary>
		/// Выполняет инициализацию.
		/// </summary>
		public abstract void Initialize();

		/// <summary>
		/// Запускает на выполнение.
		/// </summary>
		/// <returns>Экземпляр процесса.</returns>
		public abstract Process Run();

		#endregion
	}
}
