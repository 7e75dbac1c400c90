/*
 * Declares the entity schema behind SysSchema rows. On top of the package-element base columns it
 * adds a caption, a description, a manager name, a parent id, two flags, binary meta data and a
 * checksum. Each column comes from a virtual factory that repeats the schema UId as a literal for
 * its created and modified schema, so those values do not depend on when InitializeProperties
 * runs. CreateEntity hands out SysSchema entities bound to this instance. That entity maps the
 * columns to typed properties and adds DenyExtending and LocalizationCultureId, which are plain
 * in-memory properties, plus IsRenamed and IsMoved, computed from old and current column values.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	#region Class: SysSchemaSchema

	/// <summary>
	/// Schema of the schemas of the packages: one row a schema a package, with its meta data.
	/// </summary>
	public class SysSchemaSchema : SysBasePackageElementSchema
	{

		#region Constructors: Public

		public SysSchemaSchema(Norlelia.Core.Entities.EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysSchemaSchema(SysSchemaSchema source)
			: base(source) {
		}

		public SysSchemaSchema(SysSchemaSchema source, bool isShallowClone)
			: base(source, isShallowClone) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			// Repeated as a literal in every column factory below, so a new UId would have to be
			// copied into all eight.
			UId = new Guid("{6C7394DB-06FF-4050-91EF-8278E21DCE15}");
			Name = "SysSchema";
			ParentSchemaUId = new Guid("{BF346BE1-475D-4330-84FD-BEA156AC7783}");
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			// The order of these Add calls sets the order of the eight columns after the base
			// ones; each factory is virtual, so a subclass may replace any one of them.
			Columns.Add(CreateCaptionColumn());
			Columns.Add(CreateDescriptionColumn());
			Columns.Add(CreateManagerNameColumn());
			Columns.Add(CreateParentIdColumn());
			Columns.Add(CreateExtendParentColumn());
			Columns.Add(CreateIncludeDependenciesSourceColumn());
			Columns.Add(CreateMetaDataColumn());
			Columns.Add(CreateChecksumColumn());
		}

		protected virtual EntitySchemaColumn CreateCaptionColumn() {
			// Caption uses MediumText and Description below uses MaxSizeText; SysSchema reads both
			// as strings.
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("MediumText")) {
				UId = new Guid("{6939b842-bdad-5e4f-a3de-ef46ee30b170}"),
				Name = "Caption",
				CreatedInSchemaUId = new Guid("6C7394DB-06FF-4050-91EF-8278E21DCE15"),
				ModifiedInSchemaUId = new Guid("6C7394DB-06FF-4050-91EF-8278E21DCE15"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateDescriptionColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("MaxSizeText")) {
				UId = new Guid("{17f39c14-4059-5d0f-9bdb-cce332f441a0}"),
				Name = "Description",
				CreatedInSchemaUId = new Guid("6C7394DB-06FF-4050-91EF-8278E21DCE15"),
				ModifiedInSchemaUId = new Guid("6C7394DB-06FF-4050-91EF-8278E21DCE15"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		/// <summary>
		/// Stored as plain text and returned to SysSchema.ManagerName without conversion.
		/// </summary>
		protected virtual EntitySchemaColumn CreateManagerNameColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Text")) {
				UId = new Guid("{7634da1b-c687-5b49-9a68-3c235fadd178}"),
				Name = "ManagerName",
				CreatedInSchemaUId = new Guid("6C7394DB-06FF-4050-91EF-8278E21DCE15"),
				ModifiedInSchemaUId = new Guid("6C7394DB-06FF-4050-91EF-8278E21DCE15"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		/// <summary>
		/// ParentId is a plain Guid column, not a lookup, so no reference schema or value column
		/// names are set for it.
		/// </summary>
		protected virtual EntitySchemaColumn CreateParentIdColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Guid")) {
				UId = new Guid("{351ae101-95c6-5e4d-b914-1bc007f44b67}"),
				Name = "ParentId",
				CreatedInSchemaUId = new Guid("6C7394DB-06FF-4050-91EF-8278E21DCE15"),
				ModifiedInSchemaUId = new Guid("6C7394DB-06FF-4050-91EF-8278E21DCE15"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateExtendParentColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Boolean")) {
				UId = new Guid("{61406790-768c-5ad5-b64e-5fd2a263180d}"),
				Name = "ExtendParent",
				CreatedInSchemaUId = new Guid("6C7394DB-06FF-4050-91EF-8278E21DCE15"),
				ModifiedInSchemaUId = new Guid("6C7394DB-06FF-4050-91EF-8278E21DCE15"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateIncludeDependenciesSourceColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Boolean")) {
				UId = new Guid("{3e49efb5-ac95-5952-ae58-a6f854aa26ed}"),
				Name = "IncludeDependenciesSource",
				CreatedInSchemaUId = new Guid("6C7394DB-06FF-4050-91EF-8278E21DCE15"),
				ModifiedInSchemaUId = new Guid("6C7394DB-06FF-4050-91EF-8278E21DCE15"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		/// <summary>
		/// Binary column. SysSchema reads and writes it through GetBytesValue and SetBytesValue
		/// rather than the typed accessors used for the other columns.
		/// </summary>
		protected virtual EntitySchemaColumn CreateMetaDataColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Binary")) {
				UId = new Guid("{05839fac-67db-53a0-bfea-5b1e7eb0ee34}"),
				Name = "MetaData",
				CreatedInSchemaUId = new Guid("6C7394DB-06FF-4050-91EF-8278E21DCE15"),
				ModifiedInSchemaUId = new Guid("6C7394DB-06FF-4050-91EF-8278E21DCE15"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		/// <summary>
		/// Checksum is stored as Text next to MetaData; nothing in these schema or entity classes
		/// computes or compares it.
		/// </summary>
		protected virtual EntitySchemaColumn CreateChecksumColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Text")) {
				UId = new Guid("{f56c6875-de04-57ef-9a4f-2e6d617b4760}"),
				Name = "Checksum",
				CreatedInSchemaUId = new Guid("6C7394DB-06FF-4050-91EF-8278E21DCE15"),
				ModifiedInSchemaUId = new Guid("6C7394DB-06FF-4050-91EF-8278E21DCE15"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		#endregion

		#region Methods: Public

		public override Norlelia.Core.Entities.Entity CreateEntity(UserConnection userConnection) {
			// The returned SysSchema also sets EntitySchemaManagerName to the system manager in
			// its constructor.
			return new SysSchema(userConnection) { Schema = this };
		}

		public override object Clone() {
			return new SysSchemaSchema(this);
		}

		public override Norlelia.Core.Entities.EntitySchema CloneShallow() {
			return new SysSchemaSchema(this, true);
		}

		#endregion

	}

	#endregion

}
