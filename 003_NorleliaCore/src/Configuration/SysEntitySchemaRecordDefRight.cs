/*
 * A typed entity over the "SysEntitySchemaRecordDefRight" schema, with properties that read and
 * write columns by name. The two admin-unit lookups, author and grantee, are loaded on demand and
 * cached. Setting a lookup's Id drops its cached entity, and setting its Name copies the value
 * into the cached entity only if one is already loaded. The main constructor subscribes a Saving
 * handler, so the permission check runs before every save raised on this instance. Clone builds
 * the copy through the copy constructor.
 */
using System;
using Norlelia.Core;
using Norlelia.Core.Entities;

namespace Norlelia.Core.Configuration
{
	/// <exclude />
	public class SysEntitySchemaRecordDefRight : SysBaseEntity
	{

		public SysEntitySchemaRecordDefRight(UserConnection userConnection) : base (userConnection) {
			SchemaName = "SysEntitySchemaRecordDefRight";
			// Subscribing here ties the permission check to every Saving event raised on an
			// instance built with a UserConnection.
			Saving += new EventHandler<EntityBeforeEventArgs>(SaveEntitySchemaRecordDefRight);
		}

		/// <summary>
		/// This constructor sets no SchemaName and attaches no Saving handler itself; the clone
		/// gets only what the base copy constructor carries over.
		/// </summary>
		public SysEntitySchemaRecordDefRight(SysEntitySchemaRecordDefRight source) : base (source) {
		}

		#region Properties: Public

		#region Property: AuthorSysAdminUnitId

		public System.Guid AuthorSysAdminUnitId {
			get {
				return GetTypedColumnValue<System.Guid>("AuthorSysAdminUnitId");
			}
			set {
				SetColumnValue("AuthorSysAdminUnitId", value);
				// Clearing the cache makes the next AuthorSysAdminUnit read fetch the entity for
				// the new Id instead of returning the old one.
				_authorSysAdminUnit = null;
			}
		}

		#endregion

		#region Property: AuthorSysAdminUnitName

		public string AuthorSysAdminUnitName {
			get {
				return GetTypedColumnValue<string>("AuthorSysAdminUnitName");
			}
			set {
				SetColumnValue("AuthorSysAdminUnitName", value);
				// No entity is loaded here; the name is only mirrored into one that an earlier
				// AuthorSysAdminUnit read has already cached.
				if (_authorSysAdminUnit != null) {
					_authorSysAdminUnit.Name = value;
				}
			}
		}

		#endregion

		private SysAdminUnit _authorSysAdminUnit;
		public SysAdminUnit AuthorSysAdminUnit {
			get {
				// If the lookup yields something that is not a SysAdminUnit, the `as` cast gives
				// null, nothing is cached, and the lookup runs again on the next read.
				return _authorSysAdminUnit ?? (_authorSysAdminUnit = LookupColumnEntities.GetEntity("AuthorSysAdminUnit") as SysAdminUnit);
			}
		}

		#region Property: GranteeSysAdminUnitId

		public System.Guid GranteeSysAdminUnitId {
			get {
				return GetTypedColumnValue<System.Guid>("GranteeSysAdminUnitId");
			}
			set {
				SetColumnValue("GranteeSysAdminUnitId", value);
				// Same reason as for the author Id: the next GranteeSysAdminUnit read must resolve
				// the new Id.
				_granteeSysAdminUnit = null;
			}
		}

		#endregion

		#region Property: GranteeSysAdminUnitName

		public string GranteeSysAdminUnitName {
			get {
				return GetTypedColumnValue<string>("GranteeSysAdminUnitName");
			}
			set {
				SetColumnValue("GranteeSysAdminUnitName", value);
				if (_granteeSysAdminUnit != null) {
					_granteeSysAdminUnit.Name = value;
				}
			}
		}

		#endregion

		private SysAdminUnit _granteeSysAdminUnit;
		public SysAdminUnit GranteeSysAdminUnit {
			get {
				return _granteeSysAdminUnit ?? (_granteeSysAdminUnit = LookupColumnEntities.GetEntity("GranteeSysAdminUnit") as SysAdminUnit);
			}
		}

		#region Property: Operation

		public EntitySchemaRecordRightOperation Operation {
			get {
				return GetTypedColumnValue<EntitySchemaRecordRightOperation>("Operation");
			}
			set {
				SetColumnValue("Operation", value);
			}
		}

		#endregion

		#region Property: RightLevel

		public EntitySchemaRecordRightLevel RightLevel {
			get {
				return GetTypedColumnValue<EntitySchemaRecordRightLevel>("RightLevel");
			}
			set {
				SetColumnValue("RightLevel", value);
			}
		}

		#endregion

		#region Property: Position

		public int Position {
			get {
				return GetTypedColumnValue<int>("Position");
			}
			set {
				SetColumnValue("Position", value);
			}
		}

		#endregion

		#region Property: SubjectSchemaUId

		public System.Guid SubjectSchemaUId {
			get {
				return GetTypedColumnValue<System.Guid>("SubjectSchemaUId");
			}
			set {
				SetColumnValue("SubjectSchemaUId", value);
			}
		}

		#endregion

		#endregion

		#region Methods: Private

		private void SaveEntitySchemaRecordDefRight(object sender, EntityBeforeEventArgs e) {
			// Runs before each save; the save needs the "CanChangeEntitySchemaRecordDefRight"
			// operation right of the current connection.
			UserConnection.DBSecurityEngine.CheckCanExecuteOperation("CanChangeEntitySchemaRecordDefRight");
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysEntitySchemaRecordDefRight(this);
		}

		#endregion

	}
}
