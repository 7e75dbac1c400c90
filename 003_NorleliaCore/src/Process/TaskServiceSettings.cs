namespace Norlelia.Core.Process
{
	using Norlelia.Common;
	using Norlelia.Core.Factories;

	/// <summary>
	/// Settings passed to TaskService; FlowEngineStateService must be set or the constructor
	/// throws.
	/// </summary>
	public class TaskServiceSettings
	{

		#region Constructors: Public

		public TaskServiceSettings() {}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The interface for managing the state of the service responsible for executing the process.
		/// </summary>
		public IProcessComponentSetStateService FlowEngineStateService { get; set; }

		#endregion
	}
}
