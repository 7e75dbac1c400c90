namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using Norlelia.Common;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	#endregion

	#region Class: ProcessIntermediateCatchSignalEvent

	/// <summary>
	/// Intermediate event at which a process waits for a signal. While it waits, the event is
	/// registered in SysProcessIntermediateEvent under its signal; the process engine completes it
	/// when the signal is thrown, and the process goes on.
	/// </summary>
	public class ProcessIntermediateCatchSignalEvent : ProcessActivity, IProcessSignalEvent
	{

		#region Constants: Private

		private const string TableName = "SysProcessIntermediateEvent";
		private const string MessagePropertyName = "IS1";
		private const string RecordIdPropertyName = "IS2";

		#endregion

		#region Constructors: Public

		[Ninject.Inject]
		public ProcessIntermediateCatchSignalEvent(UserConnection userConnection) : base(userConnection) { }

		public ProcessIntermediateCatchSignalEvent(UserConnection userConnection, Process owner) : base(userConnection) {
			Owner = owner;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Signal the event waits for.
		/// </summary>
		public string Message { get; set; }

		public bool WaitingRandomSignal { get; set; }

		public bool WaitingEntitySignal { get; set; }

		public Guid EntitySchemaUId { get; set; }

		public EntityChangeType EntitySignal { get; set; }

		public Guid RecordId { get; set; }

		public string EntityChangedColumns { get; set; }

		public bool HasEntityColumnChange { get; set; }

		public bool HasEntityFilters { get; set; }

		public string EntityFilters { get; set; }

		#endregion

		#region Methods: Private

		private void Register() {
			new Insert(UserConnection)
				.Into(TableName)
				.Set("SysProcessElementId", Column.Parameter(UId))
				.Set("Message", Column.Parameter(Message ?? string.Empty))
				.Execute();
		}

		private void Unregister() {
			new Delete(UserConnection)
				.From(TableName)
				.Where("SysProcessElementId").IsEqual(Column.Parameter(UId))
				.Execute();
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Registers the event as waiting for its signal; the process stops here.
		/// </summary>
		protected override bool InternalExecute(ProcessExecutingContext context) {
			Register();
			Owner?.ActivatedEventElements.Add(Name);
			return false;
		}

		protected override void ApplyPropertiesDataValues(DataReader reader) {
			base.ApplyPropertiesDataValues(reader);
			switch (reader.CurrentName) {
				case MessagePropertyName:
					Message = reader.GetStringValue();
					break;
				case RecordIdPropertyName:
					RecordId = reader.GetGuidValue();
					break;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Executes the event: it waits, so the execution does not complete it.
		/// </summary>
		public override bool Execute(ProcessExecutingContext context) {
			Status = ProcessStatus.Running;
			StartDate = DateTime.UtcNow;
			InternalExecute(context);
			return false;
		}

		/// <summary>
		/// Completes the event when its signal comes: the registration is removed and the process
		/// goes on after the event.
		/// </summary>
		public override bool CompleteExecuting(params object[] parameters) {
			if (Status == ProcessStatus.Done) {
				return false;
			}
			Unregister();
			Owner?.ActivatedEventElements.Remove(Name);
			return base.CompleteExecuting(parameters);
		}

		public override void CancelExecuting(params object[] parameters) {
			Unregister();
			base.CancelExecuting(parameters);
		}

		public override void WritePropertiesData(DataWriter writer) {
			base.WritePropertiesData(writer);
			writer.WriteValue(MessagePropertyName, Message, string.Empty);
			writer.WriteValue(RecordIdPropertyName, RecordId, Guid.Empty);
		}

		#endregion

	}

	#endregion

}
