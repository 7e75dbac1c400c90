/*
 * Describes one dependency of a client unit schema: the identifier of the schema it points to and
 * the name of the manager that owns that schema. ApplyMetaDataValue routes each key from the
 * reader to the matching property, and WriteMetaData writes both values after the base members.
 * Clone goes through the copy constructor, which copies the identifier, the manager name and the
 * parent meta schema on top of what the base constructor copies.
 */
namespace Norlelia.Core
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core.Process.Configuration;

	[MetaType("{F1C1ABD8-EA1A-4B10-AF7A-78EDFC1C6991}")]
	[DesignModeClass(DefNamePrefix = "Dependency")]
	[DesignModeGroup(Name = "General", Position = 1)]
	[DesignModeProperty(
		Name = "Name",
		Group = "General",
		Position = 1,
		IsRequired = true,
		AllowEditInherited = false)]
	[DesignModeProperty(
		Name = "SchemaUId",
		Group = "General",
		Position = 2,
		UsageType = DesignModeUsageType.General,
		IsRequired = true,
		MetaPropertyName = SchemaUIdPropertyName,
		ValuesProvider = "ClientUnitSchemaProvider",
		AllowEditInherited = false)]
	[DesignModeProperty(
		Name = "ManagerName",
		Group = "General",
		UsageType = DesignModeUsageType.None,
		IsRequired = true,
		MetaPropertyName = ManagerNamePropertyName)]
	public class ClientUnitSchemaDependency : MetaItem
	{
		#region Constants: Private

		/// <summary>
		/// Meta data key for SchemaUId, shared by ApplyMetaDataValue, WriteMetaData and the
		/// design-mode attribute, so all three must stay in agreement.
		/// </summary>
		private const string SchemaUIdPropertyName = "HW1";
		private const string ManagerNamePropertyName = "HW2";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Stays null until ManagerName is assigned, and the getter then supplies a default name.
		/// </summary>
		private string _managerName;

		#endregion

		#region Constructors: Public

		public ClientUnitSchemaDependency()
		{
		}

		public ClientUnitSchemaDependency(ClientUnitSchemaDependency source)
			: base(source)
		{
			SchemaUId = source.SchemaUId;
			// Goes through the validating setter. The source getter never returns null, so the
			// copy always ends up with an explicit name.
			ManagerName = source.ManagerName;
			ParentMetaSchema = source.ParentMetaSchema;
		}

		#endregion

		#region Properties: Public

		public Guid SchemaUId { get; set; }

		public string ManagerName
		{
			get
			{
				return _managerName ?? "ClientUnitSchemaManager";
			}
			set
			{
				// Accepts names that begin with either of the first two prefixes, or that equal
				// the third name exactly. For example, "EntitySchemaManagerX" passes but
				// "SourceCodeSchemaManagerX" throws. A null value fails inside StartsWith with
				// NullReferenceException, not ArgumentException.
				if (!value.StartsWith("ClientUnitSchemaManager")
					 && !value.StartsWith("EntitySchemaManager")
					 && value != "SourceCodeSchemaManager") {
					throw new ArgumentException();
				}
				// Interning makes equal manager names share one string instance.
				_managerName = String.Intern(value);
			}
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case SchemaUIdPropertyName:
					SchemaUId = reader.GetGuidValue();
					break;
				case ManagerNamePropertyName:
					ManagerName = reader.GetStringValue();
					break;
				default:
					break;
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteMetaData(DataWriter writer)
		{
			base.WriteMetaData(writer);
			writer.WriteValue(SchemaUIdPropertyName, SchemaUId, System.Guid.Empty);
			// ManagerName cannot be empty here, because the getter falls back to the default and
			// the setter rejects an empty string.
			writer.WriteValue(ManagerNamePropertyName, ManagerName, string.Empty);
		}

		public override object Clone()
		{
			return new ClientUnitSchemaDependency(this);
		}

		#endregion
	}
}
