/*
 * Picks the runner by comparing the manager name with the connection's process and DCM schema
 * manager names. Process schemas get a ProcessRunner with a new ProcessFactory, DCM schemas get a
 * DcmRunner, and any other name throws NotSupportedException carrying that name.
 */
namespace Norlelia.Core.Process
{

	using System;
	using Norlelia.Core.DcmProcess;
	#region Class: ProcessRunnerFactory

	/// <summary>
	/// Class creates the process runner based on the schema manager name.
	/// </summary>
	internal class ProcessRunnerFactory : IProcessRunnerFactory
	{
		#region Constructors: Internal

		internal ProcessRunnerFactory(UserConnection userConnection) {
			UserConnection = userConnection;
		}

		#endregion
		
		#region Properties : Private

		private UserConnection UserConnection { get; set; }

		#endregion

		#region Methods : Public
		public IProcessRunner Create(string managerName, ProcessRunnerSettings settings) {
			IProcessServiceProvider processServiceProvider = ProcessServiceProvider.GetInstance();
			if (managerName == UserConnection.ProcessSchemaManager.Name) {
				var processFactory = new ProcessFactory(processServiceProvider, UserConnection);
				return new ProcessRunner(UserConnection, settings, processFactory);
			} else if (managerName == UserConnection.DcmSchemaManager.Name) {
				return new DcmRunner(UserConnection, settings, processServiceProvider);
			} else {
				throw new NotSupportedException(managerName);
			}
		}

		#endregion
		
	}

	#endregion
}
