namespace Norlelia.Core.Process
{
	using System.Drawing;
	using Norlelia.Common;

	/// <summary>
	/// Task server schema element.
	/// </summary>
	[DesignModeProperty(Name = "FillColor", MetaPropertyName = FillColorPropertyName, UsageType = DesignModeUsageType.None)]
	public class ProcessSchemaTask : ProcessSchemaActivity
	{

		#region Constants

		/// <summary>
		/// Saved-metadata key for FillColor; it must stay stable for existing diagrams to load.
		/// </summary>
		private const string FillColorPropertyName = "CL2";

		#endregion

		#region Fields

		private CompressionUtilities _compressor;
		/// <summary>
		/// Opaque white, the same value WriteMetaData treats as default, so an unchanged color is
		/// not written.
		/// </summary>
		private Color _fillColor = Color.FromArgb(255, 255, 255, 255);

		#endregion

		#region Constructors

		/// <summary>
		/// Instantiates a new <see cref="ProcessSchemaTask"/> instance.
		/// </summary>
		public ProcessSchemaTask() : base() {
		}

		/// <summary>
		/// Instantiates a new <see cref="ProcessSchemaTask"/> instance.
		/// </summary>
		/// <param name="source">Source instance.</param>
		public ProcessSchemaTask(ProcessSchemaTask source) : base(source) {
			Position = source.Position;
			FillColor = source.FillColor;
		}

		/// <summary>
		/// Instantiates a new <see cref="ProcessSchemaTask"/> instance.
		/// </summary>
		/// <param name="processSchema"><see cref="ProcessSchema"/> instance.</param>
		public ProcessSchemaTask(ProcessSchema processSchema) : base(processSchema) {
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Compressor of after activity save script.
		/// </summary>
		protected CompressionUtilities Compressor => _compressor ?? (_compressor = new CompressionUtilities());

		#endregion

		#region Properties: Public

		/// <summary>
		/// The color of the human task shape on the process diagram.
		/// </summary>
		[MetaTypeProperty("{1CE6E594-BC83-4c59-A8FC-68BBB1C0D068}")]
		public Color FillColor {
			get {
				return _fillColor;
			}
			set {
				_fillColor = value;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Search parameter by UId in process schema.
		/// </summary>
		/// <param name="schemaParameterUId">Process schema parameter <see cref="System.Guid"/>.</param>
		protected override ProcessSchemaParameter FindSchemaParameterByUId(System.Guid schemaParameterUId) {
			// A plain task has no nested schema, so it offers no schema parameters of its own.
			return null;
		}

		/// <summary>
		/// Get internal process schema parameters.
		/// </summary>
		protected override ProcessSchemaParameterCollection GetSchemaParameters() {
			return new ProcessSchemaParameterCollection();
		}

		/// <summary>
		/// Deserializes the object's property with the specified name.
		/// </summary>
		/// <param name="reader">The <see cref="DataReader"/> object with deserialized data.</param>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case FillColorPropertyName:
					FillColor = reader.GetValue<Color>();
					break;
			}
		}

		#endregion

		#region Methods: Public

		/// <inheritdoc cref="ProcessSchemaBaseElement.WriteMetaData"/>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(FillColorPropertyName, typeof(Color), FillColor, Color.FromArgb(255, 255, 255, 255));
		}

		/// <inheritdoc cref="ProcessSchemaBaseElement.WriteUIData"/>
		public override void WriteUIData(DataWriter writer) {
			base.WriteUIData(writer);
			// The designer colors are fixed here and do not follow the FillColor property.
			writer.WriteValue("FillColor", typeof(Color), Color.FromArgb(234, 239, 243), Color.Empty);
			writer.WriteValue("StrokeColor", typeof(Color), Color.FromArgb(174, 189, 204), Color.Empty);
		}

		#endregion
	}
}
