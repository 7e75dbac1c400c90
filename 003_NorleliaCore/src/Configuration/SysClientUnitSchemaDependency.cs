/*
 * Defines the entity for one row of SysClientUnitSchemaDependency. Each typed property reads or
 * writes the column of the same name through the base column store, so the names must match the
 * columns that SysClientUnitSchemaDependencySchema adds. The entity is resolved through the system
 * entity schema manager, and Clone copies it through its copy constructor.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.DB;

	#region Class: SysClientUnitSchemaDependency

	/// <summary>
	/// One of the dependencies of the client unit schemas of the packages.
	/// </summary>
	public class SysClientUnitSchemaDependency : SysBaseEntity
	{

		#region Constructors: Public

		public SysClientUnitSchemaDependency(UserConnection userConnection) : base(userConnection)
		{
			SchemaName = "SysClientUnitSchemaDependency";
			// A core schema: found by the system entity schema manager, not among the schemas of the packages.
			EntitySchemaManagerName = "SystemEntitySchemaManager";
		}

		public SysClientUnitSchemaDependency(SysClientUnitSchemaDependency source) : base(source)
		{
		}

		#endregion

		#region Properties: Public

		public System.Guid SysSchemaId {
			get {
				return GetTypedColumnValue<System.Guid>("SysSchemaId");
			}
			set {
				SetColumnValue("SysSchemaId", value);
			}
		}

		/// <summary>
		/// This is an ordinary column value of the row, read and written like every other property
		/// here, not a fixed identity of the entity.
		/// </summary>
		public System.Guid UId {
			get {
				return GetTypedColumnValue<System.Guid>("UId");
			}
			set {
				SetColumnValue("UId", value);
			}
		}

		public string Name {
			get {
				return GetTypedColumnValue<string>("Name");
			}
			set {
				SetColumnValue("Name", value);
			}
		}

		public System.Guid CreatedInSchemaUId {
			get {
				return GetTypedColumnValue<System.Guid>("CreatedInSchemaUId");
			}
			set {
				SetColumnValue("CreatedInSchemaUId", value);
			}
		}

		public System.Guid ModifiedInSchemaUId {
			get {
				return GetTypedColumnValue<System.Guid>("ModifiedInSchemaUId");
			}
			set {
				SetColumnValue("ModifiedInSchemaUId", value);
			}
		}

		/// <summary>
		/// SchemaUId is stored as a plain Guid and ManagerName as plain text. As with every column
		/// of this entity, neither is a lookup to another schema.
		/// </summary>
		public System.Guid SchemaUId {
			get {
				return GetTypedColumnValue<System.Guid>("SchemaUId");
			}
			set {
				SetColumnValue("SchemaUId", value);
			}
		}

		public string ManagerName {
			get {
				return GetTypedColumnValue<string>("ManagerName");
			}
			set {
				SetColumnValue("ManagerName", value);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysClientUnitSchemaDependency(this);
		}

		#endregion

	}

	#endregion

}
