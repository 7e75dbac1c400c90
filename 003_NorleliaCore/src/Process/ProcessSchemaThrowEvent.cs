namespace Norlelia.Core.Process
{
	using Norlelia.Common;

	/// <summary>
	/// Event server schema element.
	/// </summary>
	[DesignModeProperty(Name = "ThrowToBase", MetaPropertyName = ThrowToBasePropertyName)]
	public class ProcessSchemaThrowEvent : ProcessSchemaEvent
	{

		#region Constants

		/// <summary>
		/// Saved-metadata key for ThrowToBase; it must stay stable for existing diagrams.
		/// </summary>
		private const string ThrowToBasePropertyName = "FY1";

		#endregion

		#region Constructors

		/// <summary>
		/// Instantiates a new <see cref="ProcessSchemaThrowEvent"/> instance.
		/// </summary>
		public ProcessSchemaThrowEvent() : base() {
		}

		/// <summary>
		/// Instantiates a new <see cref="ProcessSchemaThrowEvent"/> instance.
		/// </summary>
		/// <param name="source">Source instance.</param>
		public ProcessSchemaThrowEvent(ProcessSchemaThrowEvent source) : base(source) {
		}

		/// <summary>
		/// Instantiates a new <see cref="ProcessSchemaThrowEvent"/> instance.
		/// </summary>
		/// <param name="processSchema"><see cref="ProcessSchema"/> instance.</param>
		public ProcessSchemaThrowEvent(ProcessSchema processSchema) : base(processSchema) {
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Send event in base process.
		/// </summary>
		[MetaTypeProperty("{E87B222F-8BE2-4F39-B72F-B5DCE33FE33D}")]
		public bool ThrowToBase {
			get; set;
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Deserializes the object's property with the specified name.
		/// </summary>
		/// <param name="reader">The <see cref="DataReader"/> object with deserialized data.</param>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case ThrowToBasePropertyName:
					ThrowToBase = reader.GetBoolValue();
					break;
			}
		}

		#endregion

		#region Methods: Public

		/// <inheritdoc cref="ProcessSchemaBaseElement.WriteMetaData"/>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Written only when true, since false is the default.
			writer.WriteValue(ThrowToBasePropertyName, ThrowToBase, false);
		}

		/// <summary>
		/// Creates a new instance of <see cref="ProcessSchemaThrowEvent"/> as a copy of the current instance.
		/// </summary>
		/// <returns>A new object that is a copy of the current instance.</returns>
		public override object Clone() {
			return new ProcessSchemaThrowEvent(this);
		}

		#endregion

	}
}
