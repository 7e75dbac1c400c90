namespace Norlelia.Core.Process
{
	/// <summary>
	/// Textual explanation of the elements of the process.
	/// </summary>
	[DesignModeClass(DefNamePrefix = "TextAnnotation")]
	[DesignModeProperty(Name = "Caption", OverrideResources = true,
		ForeignPackageEditMode = ForeignPackageEditMode.Edit)]
	[DesignModeProperty(Name = "Width", UsageType = DesignModeUsageType.None, MetaPropertyName = "EC1")]
	public class ProcessSchemaTextAnnotation : ProcessSchemaArtifact
	{
		#region Constants

		/// <summary>
		/// Must equal the MetaPropertyName of the Width design-mode property on this class, because
		/// metadata is written and read under this key rather than under "Width".
		/// </summary>
		private const string WidthPropertyName = "EC1";

		#endregion

		#region Constructors

		/// <summary>
		/// Process text comment constructor.
		/// </summary>
		public ProcessSchemaTextAnnotation() {}

		/// <summary>
		/// Process text comment constructor.
		/// </summary>
		/// <param name="processSchema">Business processes.</param>
		public ProcessSchemaTextAnnotation(ProcessSchema processSchema) : base(processSchema) {}

		/// <summary>
		/// Process text comment constructor.
		/// </summary>
		/// <param name="source">Source text comment to copy.</param>
		public ProcessSchemaTextAnnotation(ProcessSchemaTextAnnotation source) : base(source) {
			// Width is the only field this class adds, so it is copied here; the base constructor
			// copies the rest.
			Width = source.Width;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Width.
		/// </summary>
		public int Width { get; set; }

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Applies data for the designer.
		/// </summary>
		/// <param name="reader">DataReader.</param>
		protected override void ApplyUIDataValue(Common.DataReader reader) {
			base.ApplyUIDataValue(reader);
			switch (reader.CurrentName) {
				case "Width": {
					// The designer data uses the key "Width", unlike server metadata, which uses
					// WidthPropertyName.
					Width = reader.GetIntValue();
					break;
				}
			}
		}

		/// <summary>
		/// Applies data to run on the server.
		/// </summary>
		/// <param name="reader">DataReader.</param>
		protected override void ApplyMetaDataValue(Common.DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				// Reading back uses the same key that WriteMetaData writes, so changing one
				// without the other loses the width on load.
				case WidthPropertyName: {
					Width = reader.GetIntValue();
					break;
				}
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Writes data to run on the server.
		/// </summary>
		/// <param name="writer">DataWriter.</param>
		public override void WriteMetaData(Common.DataWriter writer) {
			base.WriteMetaData(writer);
			// The 0 passed after Width is the default argument given for this value.
			writer.WriteValue(WidthPropertyName, Width, 0);
		}

		/// <summary>
		/// Writes data for the designer.
		/// </summary>
		/// <param name="writer">DataWriter.</param>
		public override void WriteUIData(Common.DataWriter writer) {
			base.WriteUIData(writer);
			writer.WriteValue("Width", Width, 0);
		}

		/// <summary>
		/// Writes a single designer property by name; names other than "Width" are left to the base
		/// class alone.
		/// </summary>
		public override void WriteUIPropertyData(Common.DataWriter writer, string propertyName) {
			base.WriteUIPropertyData(writer, propertyName);
			switch (propertyName) {
				case "Width":
					writer.WriteValue("Width", Width, 0);
					break;
			}
		}

		/// <summary>
		/// Make copy.
		/// </summary>
		/// <returns>Returns a copy.</returns>
		public override object Clone() {
			// Goes through the copy constructor so that Width is carried into the copy.
			return new ProcessSchemaTextAnnotation(this);
		}
		#endregion
	}
}
