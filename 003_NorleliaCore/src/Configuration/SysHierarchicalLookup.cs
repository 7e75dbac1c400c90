/*
 * Defines a self-referencing lookup schema and its matching entity class. The schema adds an
 * indexed, cascading "Parent" lookup column whose reference points back at its own UId, which
 * makes the schema hierarchical. CreateEntity ties the schema to the entity class. The entity
 * exposes the parent's id and name through column values and caches the loaded parent entity,
 * clearing or updating that cache when the column values change.
 */
using System;
using Norlelia.Core;
using Norlelia.Core.DB;
using Norlelia.Core.Entities;

namespace Norlelia.Core.Configuration
{
	#region Class: SysHierarchicalLookupSchema

	[IsVirtual]
	public class SysHierarchicalLookupSchema : SysBaseLookupSchema
	{

		#region Constructors: Public

		public SysHierarchicalLookupSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysHierarchicalLookupSchema(SysHierarchicalLookupSchema source)
			: base(source) {
			}

		public SysHierarchicalLookupSchema(SysHierarchicalLookupSchema source, bool isShallowClone)
			: base(source, isShallowClone) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new Guid("{3554AEAC-8CFE-4bd3-B349-019B58126D48}");
			Name = "HierarchicalLookup";
			ParentSchemaUId = new Guid("{DD293514-679A-43a5-B682-34F087AF1178}");
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			// Adds the column held in HierarchyColumn, which InitializeHierarchyColumn fills with
			// the Parent column from CreateParentColumn.
			Columns.Add(HierarchyColumn);
		}

		protected override void InitializeHierarchyColumn() {
			base.InitializeHierarchyColumn();
			HierarchyColumn = CreateParentColumn();
		}

		protected virtual EntitySchemaColumn CreateParentColumn() {
			// ReferenceSchemaUId is set to this schema's own UId, so each record's Parent refers
			// to another record of the same schema; IsCascade ties child rows to their parent.
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Lookup")) {
				ReferenceSchemaUId = UId,
				EntitySchemaManagerName = "SystemEntitySchemaManager",
				UId = new Guid("{527B9E4E-7DBF-4721-A112-72B423B3365A}"),
				Name = "Parent",
				IsIndexed = true,
				IsCascade = true,
				CreatedInSchemaUId = new Guid("3554AEAC-8CFE-4bd3-B349-019B58126D48"),
				ModifiedInSchemaUId = new Guid("3554AEAC-8CFE-4bd3-B349-019B58126D48"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		#endregion

		#region Methods: Public

		public override Entity CreateEntity(UserConnection userConnection) {
			// Entities made from this schema are SysHierarchicalLookup instances, whose ParentId,
			// ParentName and Parent read the Parent column added here.
			return new SysHierarchicalLookup(userConnection);
		}

		/// <inheritdoc cref="EntitySchema.Clone" />
		public override object Clone() {
			return new SysHierarchicalLookupSchema(this);
		}

		#endregion

	}

	#endregion

	#region Class: SysHierarchicalLookup

	/// <exclude />
	public class SysHierarchicalLookup : SysBaseLookup
	{

		#region Fields: Private

		/// <summary>
		/// Holds the parent entity after the first read of Parent; null means it must be loaded
		/// again.
		/// </summary>
		private SysHierarchicalLookup _parent;

		#endregion

		#region Contructors: Public

		public SysHierarchicalLookup(UserConnection userConnection)
			: base(userConnection) {
			SchemaName = "SysHierarchicalLookup";
		}

		/// <exclude />
		public SysHierarchicalLookup(SysHierarchicalLookup source)
			: base(source) { }

		#endregion

		#region Properties: Public

		/// <exclude />
		public Guid ParentId {
			get { return GetTypedColumnValue<Guid>("ParentId"); }
			set {
				SetColumnValue("ParentId", value);
				// Clearing the cache makes the next read of Parent load the entity for the new id
				// rather than return the old parent.
				_parent = null;
			}
		}

		/// <exclude />
		public string ParentName {
			get {
				return GetTypedColumnValue<string>("ParentName");
			}
			set {
				SetColumnValue("ParentName", value);
				if (_parent != null) {
					// Keeps an already loaded parent's Name in step with the ParentName column
					// value.
					_parent.Name = value;
				}
			}
		}

		/// <exclude />
		public SysHierarchicalLookup Parent {
			get {
				// Loads the "Parent" lookup entity on first access and caches it; a result that is
				// not a SysHierarchicalLookup becomes null, so the lookup is retried on the next
				// read.
				return _parent ?? (_parent = LookupColumnEntities.GetEntity("Parent") as SysHierarchicalLookup);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysHierarchicalLookup(this);
		}

		#endregion

	}

	#endregion

}
