/*
 * Runs DCM schemas through a flow engine. Initialize loads Schema by Settings.SchemaId, and Run
 * then uses it with Settings' element and entity when the schema is enabled. The internal
 * Run(schema, entityId) validates the schema and always starts at its start signal. Both paths end
 * in the private Run, which wraps any engine failure in ProcessRunBySignalException.
 */
namespace Norlelia.Core.DcmProcess
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core.Process;
	using Norlelia.Core.Process.Configuration;

	internal class DcmRunner : BaseProcessRunner
	{

		#region Fields: Private

		private readonly IProcessServiceProvider _serviceProvider;

		#endregion

		#region Constructors: Internal

		internal DcmRunner(UserConnection userConnection, ProcessRunnerSettings settings,
				IProcessServiceProvider serviceProvider, FlowEngine flowEngine)
				: base(userConnection, settings, flowEngine) {
			ValidateUtilities.CheckArgumentNull(serviceProvider, "serviceProvider");
			_serviceProvider = serviceProvider;
		}

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Passes a null FlowEngine to the base constructor.
		/// </summary>
		public DcmRunner(UserConnection userConnection, ProcessRunnerSettings settings,
				IProcessServiceProvider serviceProvider)
			: this(userConnection, settings, serviceProvider, null) {
		}

		#endregion

		#region Properties: Private

		private DcmSchemaManager SchemaManager => UserConnection.DcmSchemaManager;

		#endregion

		#region Methods: Private

		/// <summary>
		/// Builds a component set for the schema and a fresh engine from CreateFlowEngine. Any
		/// exception from running is wrapped with the schema's display value.
		/// </summary>
		private Process Run(BaseProcessSchema schema, Guid schemaElementUId, Guid entityId) {
			Process scope = _serviceProvider.CreateProcessComponentSet(UserConnection, schema);
			FlowEngine flowEngine = CreateFlowEngine();
			try {
				flowEngine.RunProcess(scope, schemaElementUId, entityId);
			} catch(Exception e) {
				throw new ProcessRunBySignalException(GetSchemaDisplayValue(schema), e);
			}
			return scope;
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Only ProcessSchemaIsNotEnabledException is wrapped; other validation exceptions
		/// propagate unchanged.
		/// </summary>
		internal virtual Process Run(DcmSchema schema, Guid entityId) {
			try {
				Validate(schema);
			} catch (ProcessSchemaIsNotEnabledException e) {
				throw new ProcessRunBySignalException(GetSchemaDisplayValue(schema), e);
			}
			return Run(schema, schema.StartSignal.UId, entityId);
		}

		#endregion

		#region Methods: Public

		public override Process CreateProcess() {
			DcmSchema dcmSchema = SchemaManager.GetInstanceById(Settings.SchemaId);
			return _serviceProvider.CreateProcessComponentSet(UserConnection, dcmSchema);
		}

		public override void Initialize() {
			Schema = SchemaManager.GetInstanceById(Settings.SchemaId);
		}

		/// <summary>
		/// Requires Initialize to have set Schema. A disabled schema is logged and yields null.
		/// </summary>
		public override Process Run() {
			if (GetIsEnabled()) {
				return Run(Schema, Settings.SchemaElementUId, Settings.EntityId);
			} else {
				WriteLogMessageWhenSchemaIsDisabled(Schema);
				return null;
			}
		}

		#endregion
		
	}
}
