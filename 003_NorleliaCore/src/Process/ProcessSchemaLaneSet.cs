/*
 * Describes a diagram pool: its lanes, expand state and lane direction. ApplyMetaDataValue reads
 * values one at a time by key, and WriteMetaData writes them under the keys LS1 and LS2, with the
 * lanes nested as a collection. Clone goes through the copy constructor, which clones each lane,
 * so a copy shares no lane objects with its source.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaLaneSet

	/// <summary>
	/// Pool of the process diagram: a set of lanes.
	/// </summary>
	[MetaType("{9A2E7D31-4B5C-4E0A-8F61-5D2C3B4A1E44}")]
	[DesignModeProperty(Name = "Lanes", UsageType = DesignModeUsageType.None, MetaPropertyName = LanesMetaIndex)]
[DesignModeProperty(Name = "Direction", UsageType = DesignModeUsageType.NotVisible,
	MetaPropertyName = DirectionMetaIndex)]
	public class ProcessSchemaLaneSet : ProcessSchemaBaseElement
	{

		#region Constants: Private

		/// <summary>
		/// The DesignModeProperty attributes on the class also name these keys, so a change here
		/// changes both stored metadata and the designer mapping.
		/// </summary>
		private const string LanesMetaIndex = "LS1";
		private const string DirectionMetaIndex = "LS2";

		#endregion

		#region Fields: Private

		private ProcessSchemaLaneCollection _lanes;

		#endregion

		#region Constructors: Public

		public ProcessSchemaLaneSet() { }

		public ProcessSchemaLaneSet(ProcessSchema processSchema) : base(processSchema) { }

		/// <summary>
		/// IsExpanded, Direction and the lanes are copied, but ParentLane is not.
		/// </summary>
		public ProcessSchemaLaneSet(ProcessSchemaLaneSet source) : base(source) {
			IsExpanded = source.IsExpanded;
			Direction = source.Direction;
			foreach (ProcessSchemaLane lane in source.Lanes) {
				Lanes.Add((ProcessSchemaLane)lane.Clone());
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Lane the pool is nested in, or null.
		/// </summary>
		public ProcessSchemaLane ParentLane { get; set; }

		/// <summary>
		/// Whether the pool is drawn expanded in the designer.
		/// </summary>
		public bool IsExpanded { get; set; }

		/// <summary>
		/// Whether the lanes of the pool run across or down the diagram.
		/// </summary>
		public ProcessSchemaPoolDirectionType Direction { get; set; }

		/// <summary>
		/// Lanes of the pool.
		/// </summary>
		public ProcessSchemaLaneCollection Lanes {
			get {
				// The collection is created on first use and takes ParentMetaSchema as it is at
				// that moment; a later change of ParentMetaSchema does not reach a collection that
				// already exists.
				return _lanes ?? (_lanes = new ProcessSchemaLaneCollection {
					ParentMetaSchema = ParentMetaSchema as MetaSchema
				});
			}
		}

		#endregion

		#region Methods: Protected

		protected override string GetContainerType() {
			return string.Empty;
		}

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			if (reader.CurrentName == LanesMetaIndex) {
				// The lanes are nested one level down, so ReadInto and ReadOut bracket the reading
				// of the collection's items.
				reader.ReadInto();
				Lanes.ReadMetaData(reader);
				reader.ReadOut();
			} else if (reader.CurrentName == DirectionMetaIndex) {
				Direction = reader.GetEnumValue<ProcessSchemaPoolDirectionType>();
			}
		}

		#endregion

		#region Methods: Public

		public override void AddToProcessSchema() {
			ProcessSchema.LaneSets.Add(this);
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Direction is written with Vertical given as its default. An empty lane set writes no
			// LS1 collection, so reading it back leaves Lanes empty.
			writer.WriteValue(DirectionMetaIndex, Direction, ProcessSchemaPoolDirectionType.Vertical);
			if (Lanes.Count > 0) {
				writer.WriteStartCollection(LanesMetaIndex);
				Lanes.WriteMetaData(writer);
				writer.WriteFinishCollection();
			}
		}

		public override object Clone() {
			return new ProcessSchemaLaneSet(this);
		}

		#endregion

	}

	#endregion

}
