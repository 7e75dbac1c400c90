/*
 * Base entity class for the lookup and grantee entities, giving typed accessors for Id, CreatedOn,
 * ModifiedOn and the CreatedBy and ModifiedBy contact lookups. Each accessor reads or writes a
 * named column through GetTypedColumnValue and SetColumnValue. Each contact lookup caches its
 * Contact entity in a field, which is dropped when the Id changes and renamed when the Name
 * changes.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.DB;

	#region Class: SysBaseEntity

	/// <exclude/>
	public class SysBaseEntity : SystemEntity
	{

		#region Constructors: Public

		public SysBaseEntity(UserConnection userConnection) : base(userConnection)
		{
			// Base constructor bodies run first, so for an Account the SchemaName goes
			// "SysBaseEntity", then "SysBaseLookup", then "Account", and the last assignment
			// stays.
			SchemaName = "SysBaseEntity";
		}

		public SysBaseEntity(SysBaseEntity source) : base(source)
		{
		}

		#endregion

		#region Properties: Public

		public System.Guid Id {
			get {
				return GetTypedColumnValue<System.Guid>("Id");
			}
			set {
				SetColumnValue("Id", value);
			}
		}

		public System.DateTime CreatedOn {
			get {
				return GetTypedColumnValue<System.DateTime>("CreatedOn");
			}
			set {
				SetColumnValue("CreatedOn", value);
			}
		}

		public System.Guid CreatedById {
			get {
				return GetTypedColumnValue<System.Guid>("CreatedById");
			}
			set {
				SetColumnValue("CreatedById", value);
				_createdBy = null;
			}
		}

		public string CreatedByName {
			get {
				return GetTypedColumnValue<string>("CreatedByName");
			}
			set {
				SetColumnValue("CreatedByName", value);
				if (_createdBy != null) {
					// Contact inherits Name from SysBaseLookup, so this keeps a loaded CreatedBy
					// in step with the column value.
					_createdBy.Name = value;
				}
			}
		}

		private Contact _createdBy;
		public Contact CreatedBy {
			get {
				// The "CreatedBy" key matches the lookup column name defined in
				// SysBaseEntitySchema; ModifiedBy uses the same pattern with its own key.
				return _createdBy ?? (_createdBy = LookupColumnEntities.GetEntity("CreatedBy") as Contact);
			}
		}

		public System.DateTime ModifiedOn {
			get {
				return GetTypedColumnValue<System.DateTime>("ModifiedOn");
			}
			set {
				SetColumnValue("ModifiedOn", value);
			}
		}

		public System.Guid ModifiedById {
			get {
				return GetTypedColumnValue<System.Guid>("ModifiedById");
			}
			set {
				SetColumnValue("ModifiedById", value);
				_modifiedBy = null;
			}
		}

		public string ModifiedByName {
			get {
				return GetTypedColumnValue<string>("ModifiedByName");
			}
			set {
				SetColumnValue("ModifiedByName", value);
				if (_modifiedBy != null) {
					_modifiedBy.Name = value;
				}
			}
		}

		private Contact _modifiedBy;
		public Contact ModifiedBy {
			get {
				return _modifiedBy ?? (_modifiedBy = LookupColumnEntities.GetEntity("ModifiedBy") as Contact);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysBaseEntity(this);
		}

		#endregion

	}

	#endregion

}
