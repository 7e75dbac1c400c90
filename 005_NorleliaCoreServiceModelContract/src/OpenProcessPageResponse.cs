namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Core;
	using Norlelia.Core.Process;
	using System.Runtime.Serialization;

	/// <summary>
	/// Execution data for a page is kept as a list that starts empty and is read-only, so entries
	/// are added only through AddExecutionData.
	/// </summary>
	[Serializable]
	[DataContract]
	public class OpenProcessPageResponse : BaseResponse, IResponseWithProcessExecutionData
	{
		#region Properties: Public

		/// <summary>
		/// List of process execution data. Empty if corresponding page in the process was not found.
		/// </summary>
		[DataMember(Name = "executionData")]
		public List<JsonRaw> ExecutionData { get; private set; }

		/// <summary>
		/// Data of testing execution.
		/// </summary>
		[DataMember(Name = "processExecutionData")]
		public JsonRaw ProcessExecutionData { get; set; }

		#endregion

		/// <summary>
		/// The list exists from construction, so an unfound page gives an empty list, not null.
		/// </summary>
		public OpenProcessPageResponse() {
			ExecutionData = new List<JsonRaw>();
		}

		#region Methods: Public

		/// <summary>
		/// Wraps the string with JsonRaw.Create before adding, so it is embedded as JSON rather
		/// than as a quoted string.
		/// </summary>
		public void AddExecutionData(string executionData) {
			JsonRaw rawData = JsonRaw.Create(executionData);
			ExecutionData.Add(rawData);
		}

		#endregion
	}
}
