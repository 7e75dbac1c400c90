/*
 * Contract over a Quartz scheduler. It exposes the IScheduler itself and wraps creating,
 * scheduling, finding and removing jobs by job name and group. Jobs can be built for a class name,
 * a typed IJobExecutor, a process or an intermediate timer. They carry workspace and user names,
 * or a UserConnection, plus optional parameters.
 */
namespace Norlelia.Core
{
	using System.Collections.Generic;
	using Quartz;
	using Quartz.Impl;

	#region Interface: IAppSchedulerWraper

	public interface IAppSchedulerWraper
	{

		#region Properties: Public

		IScheduler Instance { get; }

		#endregion

		#region Methods: Public

		bool RemoveJob(string jobName, string jobGroup);

		JobDetailImpl CreateIntermediateTimerJob(string jobName, string jobGroup, string processElementUId,
			string workspaceName, string userName);

		void ScheduleImmediateJob<T>(string jobGroup, string workspaceName, string userName,
			IDictionary<string, object> parameters = null, bool isSystemUser = false);

		bool DoesJobExist(string jobName, string jobGroup);

		bool DoesJobGroupExist(string jobGroup);

		void RemoveGroupJobs(string jobGroup);

		IJobDetail CreateClassJob(string className, string jobGroup, string workspaceName, string userName,
			IDictionary<string, object> parameters = null, bool isSystemUser = false);

		/// <summary>
		/// Only this typed variant defaults isSystemUser to true; every other creator here, and
		/// ScheduleImmediateJob, defaults it to false.
		/// </summary>
		IJobDetail CreateClassJob<TJobExecutor>(string jobName, string jobGroupName, UserConnection userConnection,
			IDictionary<string, object> parameters = null, bool isSystemUser = true) where TJobExecutor : IJobExecutor;

		IJobDetail CreateProcessJob(string jobName, string jobGroup, string processName, string workspaceName,
			string userName, IDictionary<string, object> parameters = null, bool isSystemUser = false);

		IScheduler FindScheduler(string schedulerName);

		#endregion

	}

	#endregion
}
