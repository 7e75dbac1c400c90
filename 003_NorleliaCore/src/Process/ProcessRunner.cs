/*
 * Runs a process schema chosen by the settings, starting it from a start signal element for a
 * given record. Initialize must come before Run, since it loads the manager item and schema that
 * Run uses for the enabled check, the flow-engine choice and process creation. Run either hands
 * the process to a flow engine or executes it directly and fires the start signal itself. Any
 * failure is wrapped in ProcessRunBySignalException naming the schema. CreateProcess looks the
 * schema up again by id and does not need Initialize.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Linq;

	using Norlelia.Common;

	#region Class: ProcessRunner

	/// <summary>
	/// Class implements methods and properties for run process.
	/// </summary>
	internal class ProcessRunner : BaseProcessRunner
	{
		#region Fields: Private

		private readonly IProcessFactory _processFactory;

		#endregion

		#region Constructors: Internal

		internal ProcessRunner(UserConnection userConnection, ProcessRunnerSettings settings,
			IProcessFactory processFactory, FlowEngine flowEngine) : base(userConnection, settings, flowEngine) {
			ValidateUtilities.CheckArgumentNull(processFactory, "processFactory");
			_processFactory = processFactory;
		}

		internal ProcessRunner(UserConnection userConnection, ProcessRunnerSettings settings,
			IProcessFactory processFactory)
			: this(userConnection, settings, processFactory, null) {
		}

		#endregion

		#region Properties : Private

		private ProcessSchemaManager SchemaManager {
			get { return UserConnection.ProcessSchemaManager; }
		}

		private ISchemaManagerItem<ProcessSchema> ManagerItem { get; set; }

		#endregion

		#region Methods: Private

		/// <summary>
		/// Without the flow engine, the process is executed first and the signal is fired
		/// afterwards in its InternalContext, with the record id and the signal name as sender.
		/// First throws if no element has this uid, and the cast throws if the element is not a
		/// ProcessStartSignalEvent.
		/// </summary>
		private void ExecuteStartSignal(Guid schemaElementUId, Process process, bool canUseFlowEngine, Guid entityId) {
			if (canUseFlowEngine) {
				FlowEngine flowEngine = CreateFlowEngine();
				flowEngine.RunProcess(process, schemaElementUId, entityId);
			} else {
				process.IsProcessExecutedBySignal = true;
				process.Execute(UserConnection);
				var signal = (ProcessStartSignalEvent)process.FlowElements[schemaElementUId].First();
				signal.RecordId = entityId;
				process.InternalContext.SenderName = signal.Name;
				signal.Execute(process.InternalContext);
			}
		}

		#endregion
		
		#region Methods : Public
		
		public override Process CreateProcess() {
			ISchemaManagerItem<ProcessSchema> schemaManagerItem = SchemaManager.GetItemById(Settings.SchemaId);
			Process process = _processFactory.Create(schemaManagerItem);
			return process;
		}

		public override void Initialize() {
			ManagerItem = SchemaManager.GetItemById(Settings.SchemaId);
			Schema = SchemaManager.GetInstanceByItem(ManagerItem);
		}

		public override Process Run() {
			// A disabled schema is only logged, and Run returns null, so callers must handle a
			// null process.
			if (!GetIsEnabled()) {
				WriteLogMessageWhenSchemaIsDisabled(Schema);
				return null;
			}
			bool canUseFlowEngine = ProcessSchemaManager.GetCanUseFlowEngine(UserConnection, Schema);
			Process process = _processFactory.Create(ManagerItem);
			try {
				ExecuteStartSignal(Settings.SchemaElementUId, process, canUseFlowEngine, Settings.EntityId);
			} catch (Exception ex) {
				throw new ProcessRunBySignalException(GetSchemaDisplayValue(Schema), ex);
			}
			// Properties are written only after the start signal completes without an exception.
			process.WritePropertiesData();
			return process;
		}

		#endregion
	}

    #endregion
}
