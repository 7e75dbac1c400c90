namespace Norlelia.Core
{
	#region UsingDirectives

	using Norlelia.Common;

	#endregion

	#region Class: ClientUnitSchemaMessage

	/// <summary>
	/// Represents the meta class of description of correspondence between a message and client artifacts,
	/// in particular rules of message processing on the client.
	/// </summary>
	[MetaType("{262FC58B-C38B-4466-834A-DBCCFE21777D}")]
	[DesignModeClass(DefNamePrefix = "Event")]
	[DesignModeGroup(Name = "General", Position = 1)]
	[DesignModeProperty(Name = "Name", Group = "General", Position = 1, IsRequired = true,
		AllowEditInherited = false)]
	[DesignModeProperty(Name = "Direction", Group = "General", Position = 2,
		UsageType = DesignModeUsageType.General, IsRequired = true, AllowEditInherited = false,
		MetaPropertyName = "HX1")]
	[DesignModeProperty(Name = "Mode", Group = "General",
		UsageType = DesignModeUsageType.General, IsRequired = true, AllowEditInherited = false,
		MetaPropertyName = "HX2")]
	public class ClientUnitSchemaMessage : MetaItem
	{
		#region Constants: Private

		/// <summary>
		/// These keys must match the MetaPropertyName values in the DesignModeProperty attributes
		/// above, or the designer and the serializer address different properties.
		/// </summary>
		private const string EventDirectionPropertyName = "HX1";
		private const string EventModePropertyName = "HX2";

		#endregion

		#region Constructors: Public

		public ClientUnitSchemaMessage() {
		}

		/// <summary>
		/// Direction and Mode are not copied by the base copy constructor, so they are assigned
		/// here along with ParentMetaSchema.
		/// </summary>
		public ClientUnitSchemaMessage(ClientUnitSchemaMessage source) : base(source) {
			ParentMetaSchema = source.ParentMetaSchema;
			Direction = source.Direction;
			Mode = source.Mode;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Defines allowable actions with a message processing: publication or subscription.
		/// </summary>
		public MessageDirection Direction { get; set; }

		/// <summary>
		/// Defines delivery mode of the messages: point-to-point or broadcasting.
		/// </summary>
		public MessageMode Mode { get; set; }

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Handles loading of meta data of the current <see cref="ClientUnitSchemaMessage"/>.<br />
		/// By default, OC loads its meta data.
		/// </summary>
		/// <param name="reader"><see cref="DataReader"/> reader, which contains meta data.</param>
		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base class runs first to handle the shared keys; this switch only picks up the
			// two message-specific keys and ignores the rest.
			base.ApplyMetaDataValue(reader);
			string name = reader.CurrentName;
			switch (name) {
				case EventDirectionPropertyName:
					Direction = reader.GetEnumValue<MessageDirection>();
					break;
				case EventModePropertyName:
					Mode = reader.GetEnumValue<MessageMode>();
					break;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Handles writing of meta data of the current <see cref="ClientUnitSchemaMessage"/>.<br />
		/// By default, OC stores its meta data.
		/// </summary>
		/// <param name="writer"><see cref="DataWriter"/> writer, which will be written meta data.</param>
		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// The third argument is the default for the writer; reading falls back to the
			// property's own initial value, so both defaults should agree.
			writer.WriteValue(EventDirectionPropertyName, Direction, MessageDirection.Subscribe);
			writer.WriteValue(EventModePropertyName, Mode, MessageMode.Broadcast);
		}

		/// <summary>
		/// Returns copy of the current <see cref="ClientUnitSchemaMessage"/> meta item.
		/// </summary>
		/// <returns><see cref="ClientUnitSchemaMessage"/> meta item.</returns>
		public override object Clone() {
			return new ClientUnitSchemaMessage(this);
		}

		/// <summary>
		/// Verifies whether the specified object is equal to the current instance.
		/// </summary>
		/// <param name="obj">System.Object object that compares with the current instance.</param>
		/// <returns>True, if obj is equal to the current instance; otherwise, false.</returns>
		public override bool Equals(object obj) {
			if (obj == null) {
				return false;
			}
			if (ReferenceEquals(this, obj)) {
				return true;
			}
			// A non-matching type becomes null, and the typed overload returns false for it.
			ClientUnitSchemaMessage item = obj as ClientUnitSchemaMessage;
			return Equals(item);
		}

		/// <summary>
		/// Returns hash value of the current instance.
		/// </summary>
		/// <returns>The hash value of the current instance.</returns>
		public override int GetHashCode() {
			// Built from the same three fields that Equals compares, so equal items give equal
			// hashes. Note that XOR is symmetric.
			return Name.GetHashCode() ^ Direction.GetHashCode() ^ Mode.GetHashCode();
		}

		/// <summary>
		/// Verifies whether the specified object is equal to the current instance.
		/// </summary>
		/// <param name="schemaMessage">System.Object object that compares with the current instance.</param>
		/// <returns>True, if the specified schemaMessage is equal to the current instance; otherwise, false.</returns>
		public bool Equals(ClientUnitSchemaMessage schemaMessage) {
			if (schemaMessage == null) {
				return false;
			}
			if (ReferenceEquals(this, schemaMessage)) {
				return true;
			}
			// Identity is name, direction and mode only; other base-class state is ignored, so
			// clones compare equal.
			return Name == schemaMessage.Name
				&& Direction == schemaMessage.Direction && Mode == schemaMessage.Mode;
		}

		#endregion
	}

	#endregion
}
