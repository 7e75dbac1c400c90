/*
 * Holds the list of links between case stages and reads and writes it as one named metadata
 * collection. Each link is written as its own nested object and read back the same way, so reading
 * and writing mirror each other. Cloning copies each link, so the clone's list can change without
 * affecting the source.
 */
namespace Norlelia.Core.DcmProcess
{
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;

	/// <summary>
	/// Represents collection of connections between <see cref="DcmSchemaStage"/> of dynamic cases process.
	/// </summary>
	[DesignModeProperty(Name = "Connections", MetaPropertyName = "Connections",
		UsageType = DesignModeUsageType.General)]
	public class DcmSchemaStageConnections : MetaItem
	{
		#region Constants: Private

		private const string ConnectionsPropertyName = "Connections";

		#endregion

		#region Fields: Private

		private List<DcmSchemaStageConnection> _connections;

		#endregion

		#region Constructors: Private

		private DcmSchemaStageConnections(DcmSchemaStageConnections source) : base(source) {
			_connections = source.Connections.Select(connection => (DcmSchemaStageConnection)connection.Clone())
				.ToList();
		}

		#endregion

		#region Constructors: Public

		public DcmSchemaStageConnections() {
			Connections = new List<DcmSchemaStageConnection>();
		}

		#endregion

		#region Properties: Public

		public List<DcmSchemaStageConnection> Connections {
			get {
				// Never returns null: if null is assigned through the setter, the next read
				// replaces it with a new empty list.
				return _connections ?? (_connections = new List<DcmSchemaStageConnection>());
			}
			set {
				_connections = value;
			}
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			if (reader.CurrentName == ConnectionsPropertyName) {
				// The reader steps into the collection and then into each item before the link
				// reads itself. Every ReadInto has a matching ReadOut, so the reader ends back at
				// this object's level.
				reader.ReadInto();
				while (reader.ReadNextCollectionItem()) {
					DcmSchemaStageConnection connection = new DcmSchemaStageConnection();
					reader.ReadInto();
					connection.ReadMetaData(reader);
					Connections.Add(connection);
					reader.ReadOut();
				}
				reader.ReadOut();
			}

		}

		#endregion

		#region Methods: Public

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// An empty list writes nothing at all, and reading such metadata leaves Connections
			// empty.
			if (Connections.IsNotEmpty()) {
				writer.WriteStartCollection(ConnectionsPropertyName);
				foreach (DcmSchemaStageConnection stageConnection in Connections) {
					writer.WriteStartObject();
					stageConnection.WriteMetaData(writer);
					writer.WriteFinishObject();
				}
				writer.WriteFinishCollection();
			}
		}

		public override object Clone() {
			return new DcmSchemaStageConnections(this);
		}

		#endregion
	}
}
