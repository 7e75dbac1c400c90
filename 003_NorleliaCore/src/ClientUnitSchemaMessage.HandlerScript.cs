namespace Norlelia.Core
{
	using Norlelia.Common;
	using Norlelia.Core.Process.Configuration;

	/// <summary>
	/// Represents the base class of messages exchange with the client.
	/// </summary>
	[MetaType("{B57307FB-D306-4784-BD32-16A2EA9B7339}")]
	[DesignModeClass(DefNamePrefix = "Message")]
	[DesignModeGroup(Name = "General", Position = 1)]
	[DesignModeProperty(
		Name = "UId",
		UsageType = DesignModeUsageType.NotVisible)]
	[DesignModeProperty(
		Name = "CreatedInSchemaUId",
		UsageType = DesignModeUsageType.NotVisible)]
	[DesignModeProperty(
		Name = "ModifiedInSchemaUId",
		UsageType = DesignModeUsageType.NotVisible)]
	[DesignModeProperty(
		Name = "CreatedInPackageId",
		UsageType = DesignModeUsageType.NotVisible)]
	[DesignModeProperty(
		Name = "Name",
		Position = 1,
		Group = "General",
		IsRequired = true,
		AllowEditInherited = false,
		UsageType = DesignModeUsageType.General)]
	[DesignModeProperty(
		Name = "BodyScript",
		Position = 2,
		Group = "General",
		IsRequired = false,
		AllowEditInherited = false,
		UsageType = DesignModeUsageType.General,
		MetaPropertyName = BodyScriptMetaPropertyName,
		Editor = "xtype=codeeditor")]
	[DesignModeProperty(
		Name = "HandlerClassName",
		Position = 3,
		Group = "General",
		IsRequired = false,
		AllowEditInherited = false,
		UsageType = DesignModeUsageType.General,
		MetaPropertyName = HandlerClassNameMetaPropertyName)]
	public class ClientUnitSchemaMessage : MetaItem
	{
		private const string BodyScriptMetaPropertyName = "HW1";
		private const string HandlerClassNameMetaPropertyName = "HW2";

		/// <summary>
		/// Initializes a new instance of the <see cref="ClientUnitSchemaMessage"/> class.
		/// </summary>
		public ClientUnitSchemaMessage()
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="ClientUnitSchemaMessage"/> class.
		/// </summary>
		/// <param name="source">The source of the instance of the <see cref="ClientUnitSchemaMessage"/> class.</param>
		public ClientUnitSchemaMessage(ClientUnitSchemaMessage source)
			: base(source)
		{
			// Copies only the handler name and script on top of the base copy; the owning schema
			// is assigned again when the copy is added to a collection.
			HandlerClassName = source.HandlerClassName;
			BodyScript = source.BodyScript;
		}

		/// <summary>
		/// Gets or sets a fully qualified name of the type that contains the message handler.
		/// </summary>
		public string HandlerClassName { get; set; }

		/// <summary>
		/// Gets or sets the message handler code.
		/// </summary>
		[MetaTypeProperty(BodyScriptMetaPropertyName)]
		public string BodyScript { get; set; }

		/// <summary>
		/// Applies the value of the current meta data property from the specified <paramref name="reader"/>.
		/// </summary>
		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case BodyScriptMetaPropertyName:
					// Keys not handled here are left to the base class, which reads them first.
					BodyScript = reader.GetStringValue();
					break;
				case HandlerClassNameMetaPropertyName:
					HandlerClassName = reader.GetStringValue();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Writes meta data to the specified <paramref name="writer"/>.
		/// </summary>
		/// <param name="writer">Data writer instance.</param>
		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			// Empty string is the default, so null and empty values are both left out of the
			// written metadata.
			writer.WriteValue(BodyScriptMetaPropertyName, BodyScript, string.Empty);
			writer.WriteValue(HandlerClassNameMetaPropertyName, HandlerClassName, string.Empty);
		}

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		public override object Clone()
		{
			return new ClientUnitSchemaMessage(this);
		}
	}
}
