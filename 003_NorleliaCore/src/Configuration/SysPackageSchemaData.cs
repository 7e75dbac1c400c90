/*
 * Typed entity over SysPackageSchemaData rows. It holds a SysSchemaId whose SysSchema lookup is
 * loaded lazily into _sysSchema, along with InstallType, NeedInstall and LastError columns that
 * are read and written through the base column accessors.
 */
namespace Norlelia.Core.Configuration
{
	using System;

	using Norlelia.Common;

	/// <exclude/>
	public class SysPackageSchemaData : SysBasePackageElement
	{
		private SysSchema _sysSchema;

		public SysPackageSchemaData(UserConnection userConnection)
			: base(userConnection)
		{
			SchemaName = "SysPackageSchemaData";
		}

		public SysPackageSchemaData(SysPackageSchemaData source)
			: base(source)
		{
		}

		#region Properties

		public System.Guid SysSchemaId {
			get {
				return GetTypedColumnValue<System.Guid>("SysSchemaId");
			}
			set {
				SetColumnValue("SysSchemaId", value);
				// Clearing the cache makes the next SysSchema read fetch the entity for the new id
				// instead of the stale one.
				_sysSchema = null;
			}
		}

		public SysSchema SysSchema {
			get {
				// Stores whatever GetEntity returns; a null result is looked up again on the next
				// read.
				return _sysSchema ??
					(_sysSchema = LookupColumnEntities.GetEntity("SysSchema") as SysSchema);
			}
		}


		public Norlelia.Common.SysPackageSchemaDataInstallType InstallType {
			get {
				return GetTypedColumnValue<Norlelia.Common.SysPackageSchemaDataInstallType>("InstallType");
			}
			set {
				SetColumnValue("InstallType", value);
			}
		}

		public bool NeedInstall {
			get {
				return GetTypedColumnValue<bool>("NeedInstall");
			}
			set {
				SetColumnValue("NeedInstall", value);
			}
		}

		public string LastError {
			get {
				return GetTypedColumnValue<string>("LastError");
			}
			set {
				SetColumnValue("LastError", value);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone()
		{
			return new SysPackageSchemaData(this);
		}

		#endregion

	}

}
