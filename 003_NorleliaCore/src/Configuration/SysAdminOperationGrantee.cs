/*
 * Entity class that stores a CanExecute flag and a Position for a pair of lookups,
 * SysAdminOperation and SysAdminUnit, on top of the Id and audit columns from SysBaseEntity. Both
 * lookups follow one pattern: an Id property, a Name property and a lazily loaded entity cached in
 * a private field. Setting the Id drops the cached entity, and setting the Name writes through to
 * it when it is loaded.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.DB;

	#region Class: SysAdminOperationGrantee

	/// <exclude/>
	public class SysAdminOperationGrantee : SysBaseEntity
	{

		#region Constructors: Public

		public SysAdminOperationGrantee(UserConnection userConnection) : base(userConnection)
		{
			SchemaName = "SysAdminOperationGrantee";
		}

		public SysAdminOperationGrantee(SysAdminOperationGrantee source) : base(source)
		{
		}

		#endregion

		#region Properties: Public

		public System.Guid SysAdminOperationId {
			get {
				return GetTypedColumnValue<System.Guid>("SysAdminOperationId");
			}
			set {
				SetColumnValue("SysAdminOperationId", value);
				// Without this reset, SysAdminOperation would keep returning the entity for the
				// previous Id.
				_sysAdminOperation = null;
			}
		}

		public string SysAdminOperationName {
			get {
				return GetTypedColumnValue<string>("SysAdminOperationName");
			}
			set {
				SetColumnValue("SysAdminOperationName", value);
				if (_sysAdminOperation != null) {
					_sysAdminOperation.Name = value;
				}
			}
		}

		private SysAdminOperation _sysAdminOperation;
		public SysAdminOperation SysAdminOperation {
			get {
				// If GetEntity yields nothing of type SysAdminOperation, the as cast gives null,
				// nothing is cached and the next read tries again; SysAdminUnit behaves the same
				// way.
				return _sysAdminOperation ?? (_sysAdminOperation = LookupColumnEntities.GetEntity("SysAdminOperation") as SysAdminOperation);
			}
		}

		public System.Guid SysAdminUnitId {
			get {
				return GetTypedColumnValue<System.Guid>("SysAdminUnitId");
			}
			set {
				SetColumnValue("SysAdminUnitId", value);
				_sysAdminUnit = null;
			}
		}

		public string SysAdminUnitName {
			get {
				return GetTypedColumnValue<string>("SysAdminUnitName");
			}
			set {
				SetColumnValue("SysAdminUnitName", value);
				if (_sysAdminUnit != null) {
					_sysAdminUnit.Name = value;
				}
			}
		}

		private SysAdminUnit _sysAdminUnit;
		public SysAdminUnit SysAdminUnit {
			get {
				return _sysAdminUnit ?? (_sysAdminUnit = LookupColumnEntities.GetEntity("SysAdminUnit") as SysAdminUnit);
			}
		}

		public bool CanExecute {
			get {
				return GetTypedColumnValue<bool>("CanExecute");
			}
			set {
				SetColumnValue("CanExecute", value);
			}
		}

		public int Position {
			get {
				return GetTypedColumnValue<int>("Position");
			}
			set {
				SetColumnValue("Position", value);
			}
		}

		#endregion

	}

	#endregion

}
