namespace Norlelia.Core.Process
{
	using Norlelia.Common;

	#region Class: ProcessSchemaStartEvent

	/// <summary>
	/// Stores a process start event schema.
	/// </summary>
	[DesignModeClass(DefNamePrefix = "Start", DefCaptionPrefix = "")]
	[DesignModeProperty(Name = "IsInterrupting", UsageType = DesignModeUsageType.None, MetaPropertyName = "ED1")]
	public class ProcessSchemaStartEvent : ProcessSchemaCatchEvent
	{

		#region Property: IsInterrupting

		/// <summary>
		/// Short key under which IsInterrupting is written to and read from metadata; it must match
		/// the MetaPropertyName in the class attribute, or stored values will not load back.
		/// </summary>
		private const string IsInterruptingPropertyName = "ED1";

		[MetaTypeProperty("{ED564F4B-8CEC-498F-AF1F-656E29722BC8}")]
		public bool IsInterrupting { get; set; }

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Executes the initial setting of the the process start event scheme.
		/// </summary>
		public ProcessSchemaStartEvent() {
			Initialize();
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="source">Source schema.</param>
		public ProcessSchemaStartEvent(ProcessSchemaStartEvent source)
				: base(source) {
			// Initialize runs after the base copy and resets IsInterrupting to false, so the
			// source value has to be assigned after it.
			Initialize();
			IsInterrupting = source.IsInterrupting;
		}

		/// <summary>
		/// Constructor for deserialization the process schema start event.
		/// </summary>
		/// <param name="processSchema">The process schema where an item is created.</param>
		public ProcessSchemaStartEvent(ProcessSchema processSchema)
			: base(processSchema) {
			Initialize();
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Executes the initial setting of the start event schema.
		/// </summary>
		private void Initialize() {
			BpmnElementName = "SE";
			// A new start event is non-interrupting until metadata or a copy says otherwise.
			IsInterrupting = false;
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Sets values to properties depending on the specified property name and the given reader value.
		/// </summary>
		/// <param name="reader">Data reader.</param>
		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base class handles its own keys first; this override only adds the
			// IsInterrupting key and ignores every other name.
			base.ApplyMetaDataValue(reader);
			string name = reader.CurrentName;
			switch (name) {
				case IsInterruptingPropertyName:
					IsInterrupting = reader.GetBoolValue();
					break;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Serializes the object to a series of key-value pairs.
		/// </summary>
		/// <param name="writer">Data writer.</param>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Written through the same constant that ApplyMetaDataValue matches on, so the key
			// round-trips.
			writer.WriteValue(IsInterruptingPropertyName, IsInterrupting, false);
		}

		/// <summary>
		/// See <see cref="F:Norlelia.Core.Process.ProcessSchemaElement.WriteUIData"/>.
		/// </summary>
		/// <param name="writer"><see cref="F:Norlelia.Core.Process.ProcessSchemaElement.WriteUIData"/></param>
		public override void WriteUIData(DataWriter writer) {
			base.WriteUIData(writer);
			// Default green stroke and light fill for the start event shape; WriteUIPropertyData
			// uses the same ARGB values, so change both together.
			writer.WriteValue("StrokeColor", typeof(System.Drawing.Color),
				System.Drawing.Color.FromArgb(107, 159, 59),
				System.Drawing.Color.Empty);
			writer.WriteValue("FillColor", typeof(System.Drawing.Color),
				System.Drawing.Color.FromArgb(223, 238, 212),
				System.Drawing.Color.Empty);
		}

		/// <summary>
		/// See <see cref="F:Norlelia.Core.Process.ProcessSchemaElement.WriteUIPropertyData"/>.
		/// </summary>
		/// <param name="writer"><see cref="F:Norlelia.Core.Process.ProcessSchemaElement.WriteUIPropertyData"/></param>
		/// <param name="propertyName"><see cref="F:Norlelia.Core.Process.ProcessSchemaElement.WriteUIPropertyData"/></param>
		public override void WriteUIPropertyData(DataWriter writer, string propertyName) {
			base.WriteUIPropertyData(writer, propertyName);
			switch (propertyName) {
				case "ShapeType":
					writer.WriteValue("ShapeType", ProcessSchemaEditShapeType.Circle.ToString(), string.Empty);
					break;
				case "StrokeColor":
					writer.WriteValue("StrokeColor", typeof(System.Drawing.Color),
						System.Drawing.Color.FromArgb(107, 159, 59),
						System.Drawing.Color.Empty);
					break;
				case "FillColor":
					writer.WriteValue("FillColor", typeof(System.Drawing.Color),
						System.Drawing.Color.FromArgb(223, 238, 212),
						System.Drawing.Color.Empty);
					break;
				case "ShapeBorderStrokeType":
					// A non-interrupting start event is drawn with a dashed border; an
					// interrupting one writes nothing here and keeps the base output.
					if (!IsInterrupting) {
						writer.WriteValue("ShapeBorderStrokeType",
							ProcessSchemaEditShapeBorderStrokeType.Dashed.ToString(),
							ProcessSchemaEditShapeBorderStrokeType.Solid.ToString());
					}
					break;
			}
		}

		/// <summary>
		/// Creates a copy of the instance of the process schema start event.
		/// </summary>
		public override object Clone() {
			// Goes through the copy constructor so IsInterrupting is carried over.
			return new ProcessSchemaStartEvent(this);
		}

		#endregion
	}

	#endregion
}
