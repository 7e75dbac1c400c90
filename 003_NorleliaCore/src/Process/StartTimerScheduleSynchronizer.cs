/*
 * Keeps the Quartz scheduler jobs for a process schema in step with its start timer events. On
 * save, if the schema is enabled and is the active version, it clears the schema's job group and
 * schedules one StartTimerEventJob per timer element, using a cron or simple trigger with optional
 * start and end dates. Remove only clears the group. The group name is shared by a schema and the
 * schemas derived from it, so a derived version replaces its parent's jobs. The scheduler wrapper
 * is either passed in or resolved lazily through ClassFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ninject;
using Quartz;
using Norlelia.Common;
using Norlelia.Core.Factories;

namespace Norlelia.Core.Process {
	/// <summary>
	/// Синхронизатор таймерных задач
	/// </summary>
	internal class StartTimerScheduleSynchronizer : IProcessMetaDataSynchronizer {
		#region Fields: Private

		/// <summary>
		/// Not readonly, because AppScheduler fills it on first use when the constructor got null.
		/// </summary>
		private IAppSchedulerWraper _schedulerWraper;

		private readonly UserConnection _userConnection;

		#endregion

		#region Constructors: Internal

		/// <summary>
		/// Lets a caller supply the scheduler wrapper; passing null leaves resolution to
		/// AppScheduler.
		/// </summary>
		internal StartTimerScheduleSynchronizer(UserConnection userConnection, IAppSchedulerWraper schedulerWraper = null)
			: this(userConnection) {
			_schedulerWraper = schedulerWraper;
		}

		#endregion

		#region Constructors: Public

		[Inject]
		public StartTimerScheduleSynchronizer(UserConnection userConnection) {
			_userConnection = userConnection;
		}

		#endregion

		#region Properties: Private

		private IAppSchedulerWraper AppScheduler => _schedulerWraper
			?? (_schedulerWraper = ClassFactory.Get<IAppSchedulerWraper>());

		#endregion

		#region Methods: Private

		/// <summary>
		/// The trigger gets the same name and group as its job. An empty cron expression falls back
		/// to a simple schedule. A default(DateTime) start or end date means no bound is set.
		/// </summary>
		private static ITrigger CreateJobTrigger(string jobName, string jobGroupName, string cronExpression
			, DateTime startDate, DateTime endDate) {
			TriggerBuilder trigger = TriggerBuilder.Create()
				.WithIdentity(jobName, jobGroupName);
			if (StringUtilities.IsNotNullOrEmpty(cronExpression)) {
				trigger = trigger.WithCronSchedule(cronExpression);
			} else {
				trigger = trigger.WithSimpleSchedule();
			}
			if (startDate != default(DateTime)) {
				trigger.StartAt(startDate);
			}
			if (endDate != default(DateTime)) {
				trigger.EndAt(endDate);
			}
			return trigger.Build();
		}

		/// <summary>
		/// Only Absolute timers can be skipped, and only when their start has already passed. For
		/// example, an Absolute trigger starting an hour ago returns false, while a cron-based one
		/// is always active.
		/// </summary>
		private static bool GetIsJobActive(StartTimerEventExpresionType expresionType, DateTimeOffset startTimeUtc) {
			return expresionType != StartTimerEventExpresionType.Absolute
				|| startTimeUtc >= DateTimeOffset.UtcNow;
		}

		private IEnumerable<ProcessSchemaStartTimerEvent> GetStartTimerEventsMetaInfo(
			ProcessSchema processSchema) {
			return processSchema.GetBaseElements()
				.Where(element => element.BpmnElementName == "STE")
				.Cast<ProcessSchemaStartTimerEvent>();
		}

		/// <summary>
		/// If the parent is the default schema or empty, the schema's own UId is used. Otherwise
		/// the parent's UId is used, so every version derived from one parent lands in one group.
		/// </summary>
		private string GetJobGroupName(ProcessSchema processSchema) {
			Guid schemaUid = (processSchema.ParentSchemaUId == _userConnection.ProcessSchemaManager.DefSchema.UId
		|| processSchema.ParentSchemaUId.IsEmpty()) ? processSchema.UId : processSchema.ParentSchemaUId;
			return schemaUid.ToString();
		}

		private void RegisterStartTimerEvents(ProcessSchema processSchema) {
			string jobGroupName = GetJobGroupName(processSchema);
			// Removing the group first makes a repeated save replace jobs instead of adding
			// duplicates.
			AppScheduler.RemoveGroupJobs(jobGroupName);
			IEnumerable<ProcessSchemaStartTimerEvent> startTimerEvents =
				GetStartTimerEventsMetaInfo(processSchema);
			UserConnection systemUserConnection = _userConnection.AppConnection.SystemUserConnection;
			foreach (ProcessSchemaStartTimerEvent startTimerEvent in startTimerEvents) {
				// The element UId is both the job name and the ElementUId parameter that
				// StartTimerEventJob reads back.
				string jobUid = startTimerEvent.UId.ToString();
				var parameters = new Dictionary<string, object> {
					{"ElementUId", jobUid},
					{"ProcessUId", processSchema.UId.ToString()}
				};
				IJobDetail job = AppScheduler.CreateClassJob<StartTimerEventJob>(jobUid, jobGroupName,
	systemUserConnection, parameters, true);
				ITrigger trigger = CreateJobTrigger(jobUid, jobGroupName, startTimerEvent.CronExpression,
	startTimerEvent.GetStartDateTime, startTimerEvent.GetEndDateTime);
				if (GetIsJobActive(startTimerEvent.ExpressionType, trigger.StartTimeUtc)) {
					AppScheduler.Instance.ScheduleJob(job, trigger);
				}
			}
		}
		#endregion

		#region Methods: Public

		/// <summary>
		/// For a disabled or inactive version nothing happens here, so jobs already in the group
		/// stay scheduled.
		/// </summary>
		public void SaveData(ProcessSchema processSchema) {
			if (processSchema.GetIsEnabled() && processSchema.IsActiveVersion) {
				RegisterStartTimerEvents(processSchema);
			}
		}

		public void RemoveData(ProcessSchema processSchema) {
			string jobGroupName = GetJobGroupName(processSchema);
			AppScheduler.RemoveGroupJobs(jobGroupName);
		}

		#endregion
	}
}
