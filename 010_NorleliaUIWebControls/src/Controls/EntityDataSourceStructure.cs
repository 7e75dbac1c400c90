/*
 * A data source structure whose key column names come from the owning data source's entity schema.
 * The primary, display and image column names are derived only and read back empty when the schema
 * or column is absent; assigning any of them throws. Hierarchy can be fixed through view state,
 * and otherwise it follows whether the schema defines a hierarchy column.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.UI.WebControls.Designers;

	#region Class: EntityDataSourceStructure

	[DesignModeClass(UsageType = DesignModeUsageType.Advanced)]
	[DesignModeProperty(Name = "PrimaryColumnName", UsageType = DesignModeUsageType.Advanced)]
	[DesignModeProperty(Name = "PrimaryDisplayColumnName", UsageType = DesignModeUsageType.Advanced)]
	[DesignModeProperty(Name = "PrimaryImageColumnName", UsageType = DesignModeUsageType.Advanced)]
	[DesignModeProperty(Name = "HierarchicalColumnName", UsageType = DesignModeUsageType.Advanced)]
	[PageDesigner(typeof(DataSourceStructureDesigner))]
	public class EntityDataSourceStructure : DataSourceStructure
	{
		#region Constructors: Public

		public EntityDataSourceStructure() { }
		
		public EntityDataSourceStructure(UserConnection userConnection) : base(userConnection) { }
		
		public EntityDataSourceStructure(EntityDataSourceStructure source, System.Web.UI.Control owner)
			: base(source, owner) { }
		
		#endregion

		#region Properties: Private

		/// <summary>
		/// True only when the owner's schema exists and defines a hierarchy column.
		/// </summary>
		private bool _isSchemaHierarchical {
			get {
				return OwnerDataSource.Schema != null && OwnerDataSource.Schema.HierarchyColumn != null;
			}
		}

		#endregion

		#region Properties: Public

		public override bool IsHierarchical {
			get {
				// An explicitly stored value wins even when it is false. For example, a schema
				// with a hierarchy column but IsHierarchical set to false reads as not
				// hierarchical.
				var viewStateDesignModeValue = ViewState["IsHierarchical"];
				if (viewStateDesignModeValue != null) {
					return (bool)viewStateDesignModeValue;
				}
				return _isSchemaHierarchical;
			}
			set {
				ViewState["IsHierarchical"] = value;
			}
		}

		public override string HierarchicalColumnName {
			get {
				// When not hierarchical the name is empty, whatever is stored.
				if (IsHierarchical) {
					string columnName = (string)ViewState["HierarchicalColumnName"];
					// An explicitly stored name wins; otherwise the schema's hierarchy column is
					// used. If IsHierarchical was forced true on a schema with no hierarchy column
					// and no name was stored, the result is empty.
					if (!string.IsNullOrEmpty(columnName)) {
						return columnName;
					}
					return !_isSchemaHierarchical ? string.Empty : OwnerDataSource.Schema.HierarchyColumn.Name;
				}
				return string.Empty;
			}
			set {
				ViewState["HierarchicalColumnName"] = value;
			}
		}

		public override string PrimaryColumnName {
			get {
				return OwnerDataSource.Schema == null || OwnerDataSource.Schema.PrimaryColumn == null
					? string.Empty : OwnerDataSource.Schema.PrimaryColumn.Name;
			}
			set {
				// Assignment always throws, with a localized message naming the property; the
				// value can only change through the schema.
				throw new InvalidObjectStateException(string.Format(
					new LocalizableString("Norlelia.UI.WebControls", "DataSourceStructure.Exception.CantChangeProperty"),
					"PrimaryColumnName"));
			}
		}

		public override string PrimaryDisplayColumnName {
			get {
				return OwnerDataSource.Schema == null || OwnerDataSource.Schema.PrimaryDisplayColumn == null
					? string.Empty : OwnerDataSource.Schema.PrimaryDisplayColumn.Name;
			}
			set {
				throw new InvalidObjectStateException(string.Format(
					new LocalizableString("Norlelia.UI.WebControls", "DataSourceStructure.Exception.CantChangeProperty"),
					"PrimaryDisplayColumnName"));
			}
		}

		public override string PrimaryImageColumnName {
			get {
				return OwnerDataSource.Schema == null || OwnerDataSource.Schema.PrimaryImageColumn == null
					? string.Empty : OwnerDataSource.Schema.PrimaryImageColumn.Name;
			}
			set {
				throw new InvalidObjectStateException(string.Format(
					new LocalizableString("Norlelia.UI.WebControls", "DataSourceStructure.Exception.CantChangeProperty"),
					"PrimaryImageColumnName"));
			}
		}

		#endregion
		
		#region Methods: Pulblic
		
		public override object Clone() {
			// The copy keeps the same owning control as this structure.
			return new EntityDataSourceStructure(this, Owner);
		}

		#endregion
	}

	#endregion
}
