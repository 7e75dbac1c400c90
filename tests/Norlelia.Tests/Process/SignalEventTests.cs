namespace Norlelia.Tests.Process
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Process;
	using Xunit;

	/// <summary>
	/// A process waits at an intermediate signal event: the event is registered under its signal in
	/// SysProcessIntermediateEvent (WebApp/db/50-process.sql) and the element after it does not run. When the
	/// signal comes, the registered element is completed, its row goes and the process goes on.
	/// </summary>
	public class SignalEventTests
	{

		private static UserConnection Connection => TestApp.UserConnection;

		private static Guid FindWaitingElementId(string signal) {
			return new Select(Connection)
				.Column("SysProcessElementId")
				.From("SysProcessIntermediateEvent")
				.Where("Message").IsEqual(Column.Parameter(signal))
				.ExecuteScalar<Guid>();
		}

		[Fact]
		public void ProcessWaitsAtSignalEventAndGoesOnWhenTheSignalComes() {
			string signal = "UsrSignal" + Guid.NewGuid().ToString("N");
			var process = new Process(Connection) { Name = "UsrSignalProcess" };
			var wait = new ProcessIntermediateCatchSignalEvent(Connection) {
				UId = Guid.NewGuid(), Name = "WaitSignal", Message = signal
			};
			var after = new ProcessFlowElement { UId = Guid.NewGuid(), Name = "AfterSignal" };
			process.InitializeFlowElementProperties(wait);
			process.InitializeFlowElementProperties(after);
			wait.ExecutedEventHandler += (sender, e) => process.InternalContext.QueueTasks.Enqueue(after.Name);
			process.InternalContext.QueueTasks.Enqueue(wait.Name);
			process.Execute(Connection);
			Assert.Equal(ProcessStatus.Running, wait.Status);
			Assert.False(after.IsExecuted);
			Guid waitingElementId = FindWaitingElementId(signal);
			Assert.Equal(wait.UId, waitingElementId);
			process.Execute(process.FindFlowElementByUId(waitingElementId));
			Assert.Equal(ProcessStatus.Done, wait.Status);
			Assert.True(after.IsExecuted);
			Assert.Equal(Guid.Empty, FindWaitingElementId(signal));
		}
	}
}
