/*
 * Base for message events in a flow: it holds the message text, carries it over when an element is
 * cloned, and stores it under its own property key. That property is written and read after the
 * base FlowElement properties.
 */
namespace Norlelia.Core.Process
{
	using Norlelia.Common;

	public abstract class FlowIntermediateMessageEvent : FlowElement
	{
		protected const string MessagePropertyName = "IH1";

		protected FlowIntermediateMessageEvent(FlowIntermediateMessageEvent flowElement) : base(flowElement)
		{
			// Clones carry the same message as the element they were copied from.
			Message = flowElement.Message;
		}

		protected FlowIntermediateMessageEvent(FlowSchema flowSchema, string bpmnElementName)
			: base(flowSchema, bpmnElementName)
		{
		}

		public string Message { get; set; }

		public override void WriteProperties(Norlelia.Common.DataWriter dataWriter)
		{
			base.WriteProperties(dataWriter);
			dataWriter.WriteValue(MessagePropertyName, Message, string.Empty);
		}

		public override void ReadProperties(DataReader dataReader)
		{
			base.ReadProperties(dataReader);
			switch (dataReader.CurrentName)
			{
				case MessagePropertyName :
					Message = dataReader.GetStringValue();
					break;
			}
		}

	}

}
