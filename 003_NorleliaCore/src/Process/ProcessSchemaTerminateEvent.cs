/*
 * Defines the terminate-event schema element: a throw event with the Terminate name prefix, its
 * ThrowToBase property hidden from the designer, and the BPMN name TE. Every constructor calls
 * Initialize. InitializeProperties sets the image, and both UI writers emit fixed stroke and fill
 * colours plus a thick border after the base output. Clone goes through the copy constructor.
 */
namespace Norlelia.Core.Process
{
	using System.Drawing;
	using Norlelia.Common;

	#region Class: ProcessSchemaTerminateEvent

	[DesignModeClass(DefNamePrefix = "Terminate", DefCaptionPrefix = "")]
	[DesignModeProperty(Name = "ThrowToBase", UsageType = DesignModeUsageType.None)]
	public class ProcessSchemaTerminateEvent : ProcessSchemaThrowEvent
	{

		#region Constructors: Public

		public ProcessSchemaTerminateEvent() {
			Initialize();
		}

		public ProcessSchemaTerminateEvent(ProcessSchemaTerminateEvent source) : base(source) {
			Initialize();
		}

		public ProcessSchemaTerminateEvent(ProcessSchema processSchema) : base(processSchema) {
			Initialize();
		}

		#endregion

		#region Methods: Private

		private void Initialize() {
			BpmnElementName = "TE";
		}

		#endregion

		#region Methods: Internal

		internal override void InitializeProperties() {
			base.InitializeProperties();
		    ImageList = "Norlelia.Core";
			ImageName = "terminateevent-img-main.png";
		}

		#endregion

		#region Methods: Public

		public override void WriteUIData(DataWriter writer) {
			base.WriteUIData(writer);
			writer.WriteValue("StrokeColor", typeof(Color), Color.FromArgb(247, 148, 30), Color.Empty);
			writer.WriteValue("FillColor", typeof(Color), Color.FromArgb(255, 230, 203), Color.Empty);
			writer.WriteValue("ShapeBorderType", ProcessSchemaEditShapeBorderType.Thick.ToString(), string.Empty);
		}

		/// <summary>
		/// Only the three styled property names are rewritten here; any other name keeps whatever
		/// the base writer produced.
		/// </summary>
		public override void WriteUIPropertyData(DataWriter writer, string propertyName) {
			base.WriteUIPropertyData(writer, propertyName);
			switch (propertyName) {
				case "StrokeColor":
					writer.WriteValue("StrokeColor", typeof(Color), Color.FromArgb(247, 148, 30), Color.Empty);
					break;
				case "FillColor":
					writer.WriteValue("FillColor", typeof(Color), Color.FromArgb(255, 230, 203), Color.Empty);
					break;
				case "ShapeBorderType":
					writer.WriteValue("ShapeBorderType", ProcessSchemaEditShapeBorderType.Thick.ToString(), string.Empty);
					break;
			}
		}

		public override object Clone() {
			return new ProcessSchemaTerminateEvent(this);
		}

		#endregion

	}

	#endregion

}
