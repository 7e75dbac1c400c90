/*
 * Groups settable delegates that the process engine calls in place of fixed implementations:
 * status lookup, completing an execution, adding and removing entity change listeners, and
 * factories for executors, runners, service providers and notification managers. A property that
 * is never set stays null.
 */
using System;
using System.Collections.Generic;
using Norlelia.Core.DcmProcess;
using Norlelia.Core.Entities;

namespace Norlelia.Core.Process
{

	#region Class: ProcessEngineStrategy

	internal class ProcessEngineStrategy
	{

		#region Properties: Internal

		/// <summary>
		/// Maps each process status to a Guid.
		/// </summary>
		internal Func<Dictionary<ProcessStatus, Guid>> GetProcessActivityStatus { get; set; }
		internal Func<UserConnection, Guid, object[], ProcessDescriptor> CompleteExecuting { get; set; }
		internal Action<string, string, Guid, Guid, EntityChangeType> RemoveProcessListener { get; set; }
		internal Func<EntitySchema, Guid, Guid, string, string, EntityChangeType, bool> AddProcessListener { get; set; }
		internal Func<IProcessExecutor> CreateProcessExecutor { get; set; }
		internal Func<IProcessRunnerFactory> CreateProcessRunnerFactory { get; set; }
		internal Func<IProcessServiceProvider> GetProcessServiceProvider { get; set; }
		internal Func<UserConnection, ProcessRunnerSettings, DcmRunner> CreateDcmRunner { get; set; }
		internal Func<IProcessNotificationManager> CreateProcessNotificationManager { get; set; }

		#endregion

	}

	#endregion

}
