/*
 * Defines a typed entity over the "Reminding" schema. Each property reads or writes the column of
 * the same name through the base class's GetTypedColumnValue and SetColumnValue. As a result, the
 * class keeps no fields of its own beyond what the base entity stores.
 */
using System;
using Norlelia.Common;
using Norlelia.Core.Entities;
using Norlelia.Core.Packages;

namespace Norlelia.Core.Configuration {
	using Norlelia.Core.DB;

	internal class Reminding: SysBaseEntity
	{

		/// <summary>
		/// Binds a new entity to the schema named "Reminding" and the manager named
		/// "EntitySchemaManager" before any column is accessed.
		/// </summary>
		public Reminding(UserConnection userConnection) : base(userConnection) {
			SchemaName = "Reminding";
			EntitySchemaManagerName = "EntitySchemaManager";
		}

		/// <summary>
		/// Used by Clone; the source entity is handed to the base constructor.
		/// </summary>
		public Reminding(SysBaseEntity source) : base(source) {
		}

		
		#region UUID AuthorId
		
		public Guid AuthorId
		{
			get
			{
				// Column names are string literals, so renaming a column means changing the
				// literal in both the getter and the setter.
				return GetTypedColumnValue<Guid>("AuthorId");
			}
			set
			{
				SetColumnValue("AuthorId", value);
			}
		}

		#endregion

		#region UUID ContactId
		
		public Guid ContactId
		{
			get
			{
				return GetTypedColumnValue<Guid>("ContactId");
			}
			set
			{
				SetColumnValue("ContactId", value);
			}
		}

		#endregion

		#region UUID SourceId
		
		public Guid SourceId
		{
			get
			{
				return GetTypedColumnValue<Guid>("SourceId");
			}
			set
			{
				SetColumnValue("SourceId", value);
			}
		}

		#endregion

		#region UUID SysEntitySchemaId
		
		public Guid SysEntitySchemaId
		{
			get
			{
				return GetTypedColumnValue<Guid>("SysEntitySchemaId");
			}
			set
			{
				SetColumnValue("SysEntitySchemaId", value);
			}
		}


		#endregion

		#region UUID SubjectId
		
		public Guid SubjectId
		{
			get
			{
				return GetTypedColumnValue<Guid>("SubjectId");
			}
			set
			{
				SetColumnValue("SubjectId", value);
			}
		}

		#endregion

		#region UUID NotificationTypeId

		public Guid NotificationTypeId
		{
			get
			{
				return GetTypedColumnValue<Guid>("NotificationTypeId");
			}
			set
			{
				SetColumnValue("NotificationTypeId", value);
			}
		}

		#endregion

		#region DATETIMEOFFSET RemindTime
		
		/// <summary>
		/// The value goes through the same generic accessors as DateTime.
		/// </summary>
		public DateTime RemindTime
		{
			get
			{
				return GetTypedColumnValue<DateTime>("RemindTime");
			}
			set
			{
				SetColumnValue("RemindTime", value);
			}
		}

		#endregion

		#region NVARCHAR(1500) Description
		
		public string Description
		{
			get
			{
				return GetTypedColumnValue<string>("Description");
			}
			set
			{
				SetColumnValue("Description", value);
			}
		}

		#endregion

		#region NVARCHAR(500) SubjectCaption
		
		public string SubjectCaption
		{
			get
			{
				return GetTypedColumnValue<string>("SubjectCaption");
			}
			set
			{
				SetColumnValue("SubjectCaption", value);
			}
		}

		#endregion

		#region NVARCHAR(1000) Hash
		
		public string Hash
		{
			get
			{
				return GetTypedColumnValue<string>("Hash");
			}
			set
			{
				SetColumnValue("Hash", value);
			}
		}

		#endregion
	
		public override object Clone()
		{
			// Returns a Reminding rather than a plain SysBaseEntity, so the copy keeps the typed
			// accessors.
			return new Reminding(this);
		}
	}
}
