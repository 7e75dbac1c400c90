namespace Norlelia.Core.Process
{
	using Norlelia.Common;

	/// <summary>
	/// The basic event object that activates the process object.
	/// </summary>
	public class ProcessThrowEvent : ProcessFlowElement
	{
		private const string MessagePropertyName = "HO1";

		#region Properties: Public

		/// <summary>
		/// The name of the signal sent after the flow element is executed.
		/// </summary>
		public string Message { get; set; }

		#endregion

		#region Methods: Protected

		/// <exclude/>
		protected override void ApplyPropertiesDataValues(DataReader reader) {
			base.ApplyPropertiesDataValues(reader);
			string currentName = reader.CurrentName;
			if (currentName == MessagePropertyName) {
				Message = reader.GetStringValue();
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Writes the flow element read-write properties to the data container.
		/// </summary>
		/// <param name="writer">Data container.</param>
		public override void WritePropertiesData(DataWriter writer) {
			// Message is omitted when empty by the writer's default argument.
			base.WritePropertiesData(writer);
			writer.WriteValue(MessagePropertyName, Message, string.Empty);
		}

		#endregion
	}
}
