namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessIntermediateCatchTimerEvent

	/// <summary>
	/// Intermediate event at which a process waits until a time comes.
	/// </summary>
	public class ProcessIntermediateCatchTimerEvent : ProcessActivity
	{

		#region Constants: Private

		private const string FireTimePropertyName = "IT1";

		#endregion

		#region Constructors: Public

		public ProcessIntermediateCatchTimerEvent(UserConnection userConnection) : base(userConnection) { }

		#endregion

		#region Properties: Public

		/// <summary>
		/// When the timer fires (UTC).
		/// </summary>
		public DateTime FireTime { get; set; }

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Goes on at once when the time has come, and waits otherwise.
		/// </summary>
		protected override bool InternalExecute(ProcessExecutingContext context) {
			return FireTime <= DateTime.UtcNow;
		}

		protected override void ApplyPropertiesDataValues(DataReader reader) {
			base.ApplyPropertiesDataValues(reader);
			if (reader.CurrentName == FireTimePropertyName) {
				FireTime = reader.GetDateTimeValue();
			}
		}

		#endregion

		#region Methods: Public

		public override void WritePropertiesData(DataWriter writer) {
			base.WritePropertiesData(writer);
			writer.WriteValue(FireTimePropertyName, FireTime, DateTime.MinValue);
		}

		#endregion

	}

	#endregion

}
