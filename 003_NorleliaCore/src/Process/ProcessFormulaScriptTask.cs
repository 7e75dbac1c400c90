namespace Norlelia.Core.Process
{
	using System;
	using Norlelia.Core.Entities;

	/// <summary>
	/// Represents the process task for calculating the formula.
	/// </summary>
	public class ProcessFormulaScriptTask : ProcessScriptTask
	{

		#region Constructors: Internal

		/// <summary>
		/// Adds no behaviour of its own: it passes the reader, result path and result type to the
		/// script task, so a formula runs as a script task does.
		/// </summary>
		internal ProcessFormulaScriptTask(ProcessParametersDataReader parametersDataReader,
				string resultParameterMetaPath, Type resultParameterValueType) 
			: base(parametersDataReader, resultParameterMetaPath, resultParameterValueType) {
		}

		#endregion
	}
}
