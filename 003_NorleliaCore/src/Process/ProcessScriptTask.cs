/*
 * Runs a script task step by sending InternalExecute to a replaceable delegate. The internal
 * constructor points that delegate at SetParameterValue, which reads the Body value from a
 * parameter data reader and stores it in a result parameter of the owning process item. The public
 * constructor leaves the delegate null, and Execute then falls back to the base InternalExecute.
 * The two-argument Execute replaces the delegate before running.
 */
namespace Norlelia.Core.Process
{
	using System;
	using Norlelia.Common;

	/// <summary>
	/// Script task (Script).
	/// </summary>
	public class ProcessScriptTask : ProcessFlowElement
	{
		private const string BodyParameterName = "Body";
		private readonly ProcessParametersDataReader _parametersDataReader;
		private readonly string _resultParameterMetaPath;
		private readonly Type _resultParameterValueType;
		/// <summary>
		/// Null after the parameterless constructor until Script is set or Execute fills it in.
		/// </summary>
		private Func<ProcessExecutingContext, bool> _script;

		internal ProcessScriptTask(ProcessParametersDataReader parametersDataReader,
				string resultParameterMetaPath, Type resultParameterValueType) {
			ValidateUtilities.CheckArgumentNull(parametersDataReader, "parametersDataReader");
			ValidateUtilities.CheckArgumentNull(resultParameterValueType, "resultParameterValueType");
			ValidateUtilities.CheckArgumentNullOrEmpty(resultParameterMetaPath, "resultParameterMetaPath");
			_parametersDataReader = parametersDataReader;
			_resultParameterMetaPath = resultParameterMetaPath;
			_resultParameterValueType = resultParameterValueType;
			_script = SetParameterValue;
		}

		/// <summary>
		/// .ctor
		/// </summary>
		public ProcessScriptTask() {
		}

		/// <summary>
		/// Script which executes in process.
		/// </summary>
		public Func<ProcessExecutingContext, bool> Script {
			get {
				return _script;
			}
			set {
				_script = value;
			}
		}

		private bool SetParameterValue(ProcessExecutingContext context) {
			IProcessParameterStore parameterStore = _parametersDataReader.ParameterStore;
			// Loads the Body parameter before GetValue below reads a value from the reader.
			_parametersDataReader.Read(BodyParameterName);
			IProcessParameterInfoUpdater parameterInfoUpdater = new ProcessParameterInfoComposer(parameterStore);

			// Owner must be set by the time the task runs, since its UId keys both the lookup and
			// the update.
			Guid runningProcessItemUId = Owner.UId;
			ProcessParameterInfo parameterInfo = parameterStore.FindParameterInfo(runningProcessItemUId,
					_resultParameterMetaPath);
			// A null value becomes an empty string, so the result parameter is never set to null,
			// even when its type is not string.
			object parameterValue = _parametersDataReader.GetValue(_resultParameterValueType) ?? string.Empty;
			parameterInfoUpdater.UpdateParameterInfoValue(runningProcessItemUId, parameterInfo,
					_resultParameterMetaPath, parameterValue);

			return true;
		}

		/// <inheritdoc cref="ProcessFlowElement.Execute(ProcessExecutingContext)" />
		public override bool Execute(ProcessExecutingContext context) {
			// Only fills a missing script; one set through the constructor or Script is kept.
			if (_script == null) {
				// base.InternalExecute binds the base implementation, so InternalExecute below
				// calls it instead of calling itself again.
				_script = base.InternalExecute;
			}
			return base.Execute(context);
		}

		/// <inheritdoc cref="ProcessFlowElement.Execute(ProcessExecutingContext)" />
		public virtual bool Execute(ProcessExecutingContext context, Func<ProcessExecutingContext, bool> internalExecute)
		{
			// The passed delegate replaces any earlier script and stays in place for later calls
			// to the one-argument Execute.
			_script = internalExecute;
			return base.Execute(context);
		}

		/// <inheritdoc cref="ProcessFlowElement.InternalExecute(ProcessExecutingContext)" />
		protected override bool InternalExecute(ProcessExecutingContext context) {
			// Runs whichever delegate the constructor, Script or Execute left in _script.
			return _script(context);
		}
	}
}
