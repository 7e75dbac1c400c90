namespace Norlelia.Core.Process
{
	using Norlelia.Common;

	/// <summary>
	/// System process flow element object for sending internal messages. When executed, the object sends an internal 
	/// process message with a specified name, after which the execution of the process arrives to the next element.
	/// </summary>
	public class ProcessThrowMessageEvent : ProcessThrowEvent
	{

		#region Constants: Private

		private const string ThrowToBasePropertyName = "HP1";

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets whether the external event signal is sent to the application.
		/// </summary>
		public bool ThrowToBase { get; set; }

		#endregion

		#region Methods: Protected

		/// <exclude/>
		protected override void ApplyPropertiesDataValues(DataReader reader) {
			base.ApplyPropertiesDataValues(reader);
			string currentName = reader.CurrentName;
			if (currentName == ThrowToBasePropertyName) {
				ThrowToBase = reader.GetBoolValue();
			}
		}

		#endregion

		#region Methods: Public

		/// <exclude/>
		public override bool Execute(ProcessExecutingContext context) {
			// When ThrowToBase is set, no owner event is thrown here; only the property is
			// recorded.
			if (!ThrowToBase) {
				Owner.ThrowEvent(context, Message);
			}
			context.SenderName = Name;
			return base.Execute(context);
		}

		/// <exclude/>
		public override void WritePropertiesData(DataWriter writer) {
			base.WritePropertiesData(writer);
			writer.WriteValue(ThrowToBasePropertyName, ThrowToBase, false);
		}

		#endregion
	}
}
