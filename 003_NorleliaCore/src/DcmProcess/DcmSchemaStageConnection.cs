namespace Norlelia.Core.DcmProcess
{
	using System;
	using Norlelia.Common;

	/// <summary>
	/// Represents <see cref="MetaItem"/> connection of dcm process schema stage.
	/// </summary>
	[DesignModeProperty(Name = "Source", MetaPropertyName = "Source", UsageType = DesignModeUsageType.General)]
	[DesignModeProperty(Name = "Target", MetaPropertyName = "Target", UsageType = DesignModeUsageType.General)]
	public class DcmSchemaStageConnection : MetaItem
	{
		#region Constants: Private

		private const string SourcePropertyName = "Source";
		private const string TargetPropertyName = "Target";

		#endregion

		#region Constructors: Private

		/// <summary>
		/// Initializes a new instance of the <see cref="DcmSchemaStageConnection"/> class.
		/// </summary>
		/// <param name="source">Source instance.</param>
		private DcmSchemaStageConnection(DcmSchemaStageConnection source) : base(source) {
			// Copy constructor used by Clone; the Guid values are copied as they are.
			Source = source.Source;
			Target = source.Target;
		}

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="DcmSchemaStageConnection"/> class.
		/// </summary>
		public DcmSchemaStageConnection() : base() {
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Process link source - <see cref="DcmSchemaStage"/> unique identifier.
		/// </summary>
		public Guid Source { get; set; }

		/// <summary>
		/// Process link target - <see cref="DcmSchemaStage"/> unique identifier.
		/// </summary>
		public Guid Target { get; set; }

		#endregion

		#region Method: Protected

		/// <summary>
		/// Applies meta-information to current instance from <paramref name="reader"/>.
		/// </summary>
		/// <param name="reader">Object containing meta-information for <see cref="DcmSchemaStageConnection"/> class.</param>
		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			// Reads only the current property; the caller advances the reader. A Source or Target
			// value that is not a valid Guid string makes the Guid constructor throw.
			if (reader.CurrentName != string.Empty) {
				if (reader.CurrentName == SourcePropertyName) {
					string stringValue = reader.GetStringValue();
					Source = new Guid(stringValue);
				} else if (reader.CurrentName == TargetPropertyName) {
					string stringValue = reader.GetStringValue();
					Target = new Guid(stringValue);
				}
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// <see cref="MetaItem.WriteMetaData(DataWriter)"/>
		/// </summary>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Empty Guids are not written, so an unset end reads back as Guid.Empty.
			writer.WriteValue(SourcePropertyName, Source, Guid.Empty);
			writer.WriteValue(TargetPropertyName, Target, Guid.Empty);
		}

		/// <summary>
		/// <see cref="MetaItem.MetaItemClone()" />
		/// </summary>
		public override object Clone() {
			return new DcmSchemaStageConnection(this);
		}

		#endregion
	}
}
