/*
 * A data source structure whose hierarchy and key column names are set explicitly and kept in view
 * state rather than derived. In metadata they are stored as column UIds under short keys. Reading
 * maps each UId to a column name through the owning data source's schema, and writing maps the
 * name back to that column's UId. Empty names are not written, and Clear resets all four to empty.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.UI.WebControls.Designers;

	#region Class: VirtualDataSourceStructure

	[DesignModeClass(UsageType = DesignModeUsageType.Advanced)]
	[PageDesigner(typeof(DataSourceStructureDesigner))]
	public class VirtualDataSourceStructure : DataSourceStructure
	{

		#region Constants: Private

		/// <summary>
		/// Metadata keys whose values are column UIds, not column names.
		/// </summary>
		private const string HierarchicalColumnUIdPropertyName = "CO21";
		private const string PrimaryColumnUIdPropertyName = "CO22";
		private const string PrimaryDisplayColumnUIdPropertyName = "CO23";
		private const string PrimaryImageColumnUIdPropertyName = "CO24";

		#endregion
		
		#region Constructors: Public

		public VirtualDataSourceStructure() { }
		
		public VirtualDataSourceStructure(UserConnection userConnection) : base(userConnection) { }
		
		public VirtualDataSourceStructure(VirtualDataSourceStructure source, System.Web.UI.Control owner)
			: base(source, owner) {
				// The four names are copied after the base copy, so the clone carries the same
				// explicit settings.
				HierarchicalColumnName = source.HierarchicalColumnName;
				PrimaryColumnName = source.PrimaryColumnName;
				PrimaryDisplayColumnName = source.PrimaryDisplayColumnName;
				PrimaryImageColumnName = source.PrimaryImageColumnName;
		}
		
		#endregion

		#region Properties: Public

		public override string HierarchicalColumnName {
			get {
				// Each of these getters returns an empty string instead of null, so "not set" and
				// "cleared" read the same.
				return (string)ViewState["HierarchicalColumnName"] ?? string.Empty;
			}
			set {
				ViewState["HierarchicalColumnName"] = value;
			}
		}

		public override string PrimaryColumnName {
			get {
				return (string)ViewState["PrimaryColumnName"] ?? string.Empty;
			}
			set {
				ViewState["PrimaryColumnName"] = value;
			}
		}

		public override string PrimaryDisplayColumnName {
			get {
				return (string)ViewState["PrimaryDisplayColumnName"] ?? string.Empty;
			}
			set {
				ViewState["PrimaryDisplayColumnName"] = value;
			}
		}

		public override string PrimaryImageColumnName {
			get {
				return (string)ViewState["PrimaryImageColumnName"] ?? string.Empty;
			}
			set {
				ViewState["PrimaryImageColumnName"] = value;
			}
		}

		#endregion
		
		#region Methods: Protected
		protected override void ApplyMetaDataValue(DataReader reader) {
			// The base class reads its own keys first. For each key here, the owner's schema must
			// be loaded and must contain a column with the UId read, because its Name is taken
			// directly.
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case HierarchicalColumnUIdPropertyName:
					HierarchicalColumnName = OwnerDataSource.Schema.Columns
						.GetByUId(reader.GetGuidValue()).Name;
					break;
				case PrimaryColumnUIdPropertyName:
					PrimaryColumnName = OwnerDataSource.Schema.Columns
						.GetByUId(reader.GetGuidValue()).Name;
					break;
				case PrimaryDisplayColumnUIdPropertyName:
					PrimaryDisplayColumnName = OwnerDataSource.Schema.Columns
						.GetByUId(reader.GetGuidValue()).Name;
					break;
				case PrimaryImageColumnUIdPropertyName:
					PrimaryImageColumnName = OwnerDataSource.Schema.Columns
						.GetByUId(reader.GetGuidValue()).Name;
					break;
			}
		}
		
		#endregion
		
		#region Methods: Pulblic
		
		public override object Clone() {
			return new VirtualDataSourceStructure(this, Owner);
		}

		public override void Clear() {
			// After the base reset, all four names become empty, so WriteMetaData then emits none
			// of them.
			base.Clear();
			PrimaryColumnName = string.Empty;
			PrimaryImageColumnName = string.Empty;
			PrimaryDisplayColumnName = string.Empty;
			HierarchicalColumnName = string.Empty;
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			// Only non-empty names are written, and each one must still match a column name in the
			// owner's schema when the metadata is written.
			if (!string.IsNullOrEmpty(HierarchicalColumnName)) {
				// Writes the UId of the schema column looked up by the stored name.
				writer.WriteValue(HierarchicalColumnUIdPropertyName, OwnerDataSource.Schema.Columns
					.GetByName(HierarchicalColumnName).UId, _defaultHierarchicalColumnUId);
			}
			// Same name-to-UId conversion as above, under the primary column key.
			if (!string.IsNullOrEmpty(PrimaryColumnName)) {
				writer.WriteValue(PrimaryColumnUIdPropertyName, OwnerDataSource.Schema.Columns
					.GetByName(PrimaryColumnName).UId, _defaultPrimaryColumnUId);
			}
			// Same conversion under the primary display column key.
			if (!string.IsNullOrEmpty(PrimaryDisplayColumnName)) {
				writer.WriteValue(PrimaryDisplayColumnUIdPropertyName, OwnerDataSource.Schema.Columns
					.GetByName(PrimaryDisplayColumnName).UId, _defaultPrimaryDisplayColumnUId);
			}
			// Same conversion under the primary image column key.
			if (!string.IsNullOrEmpty(PrimaryImageColumnName)) {
				writer.WriteValue(PrimaryImageColumnUIdPropertyName, OwnerDataSource.Schema.Columns
					.GetByName(PrimaryImageColumnName).UId, _defaultPrimaryImageColumnUId);
			}
		}

		#endregion
	}

	#endregion
}
