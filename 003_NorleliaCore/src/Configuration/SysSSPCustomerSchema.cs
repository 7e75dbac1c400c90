/*
 * An entity for the "SysSSPCustomerSchema" schema that exposes a SysSchemaId column and its lookup
 * entity. The lookup entity is resolved on first read and then cached.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	public class SysSSPCustomerSchema : SysBaseEntity
	{
		SysSchema _sysSchema;
		public SysSSPCustomerSchema(UserConnection userConnection) : base(userConnection)
		{
			SchemaName = "SysSSPCustomerSchema";
		}

		public SysSSPCustomerSchema(SysSSPCustomerSchema source) : base(source)
		{
		}

		public System.Guid SysSchemaId
		{
			get
			{
				return GetTypedColumnValue<System.Guid>("SysSchemaId");
			}
			set
			{
				SetColumnValue("SysSchemaId", value);
				// Clears the cache, so the next SysSchema read resolves the entity again for the
				// new id.
				_sysSchema = null;
			}
		}

		public SysSchema SysSchema
		{
			get
			{
				// A null result is not cached, so when the cast fails or nothing is found, the
				// lookup repeats on every read.
				return _sysSchema ?? (_sysSchema = LookupColumnEntities.GetEntity("SysSchema") as SysSchema);
			}
		}
	}
}
