namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaMapping

	/// <summary>
	/// Mapping of a value onto a parameter of the events process of a page: the target parameter
	/// and its source value.
	/// </summary>
	public class ProcessSchemaMapping : BaseProcessSchemaElement
	{

		#region Constants: Private

		private const string TargetUIdPropertyName = "M1";
		private const string SourcePropertyName = "M2";

		#endregion

		#region Constructors: Public

		public ProcessSchemaMapping() { }

		public ProcessSchemaMapping(ProcessSchemaMapping source) : base(source) {
			TargetUId = source.TargetUId;
			if (source.Source != null) {
				Source = new ProcessSchemaParameterValue(source.Source);
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Identifier of the target parameter.
		/// </summary>
		public Guid TargetUId { get; set; }

		/// <summary>
		/// Value given to the target parameter.
		/// </summary>
		public ProcessSchemaParameterValue Source { get; set; }

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case TargetUIdPropertyName:
					TargetUId = reader.GetGuidValue();
					break;
				case SourcePropertyName:
					reader.ReadInto();
					Source = new ProcessSchemaParameterValue();
					Source.ReadMetaData(reader);
					reader.ReadOut();
					break;
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(TargetUIdPropertyName, TargetUId, Guid.Empty);
			if (Source != null) {
				writer.WriteStartObject(SourcePropertyName);
				Source.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		public override object Clone() {
			return new ProcessSchemaMapping(this);
		}

		#endregion

	}

	#endregion

}
