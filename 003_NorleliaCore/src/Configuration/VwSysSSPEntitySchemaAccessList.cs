/*
 * Typed entity for the VwSysSSPEntitySchemaAccessList schema with four columns: an entity schema
 * UId, caption and name, and a workspace id. Each getter and setter goes straight to the base
 * column accessors, with no cached lookups.
 */
namespace Norlelia.Core.Configuration
{
	using System;

	/// <exclude/>
	public class VwSysSSPEntitySchemaAccessList : SysBaseEntity
	{
		public VwSysSSPEntitySchemaAccessList(UserConnection userConnection)
			: base(userConnection)
		{
			SchemaName = "VwSysSSPEntitySchemaAccessList";
		}

		public VwSysSSPEntitySchemaAccessList(VwSysSSPEntitySchemaAccessList source)
			: base(source)
		{
		}

		#region Properties

		public System.Guid EntitySchemaUId {
			get {
				return GetTypedColumnValue<System.Guid>("EntitySchemaUId");
			}
			set {
				SetColumnValue("EntitySchemaUId", value);
			}
		}

		public System.Guid WorkspaceId {
			get {
				return GetTypedColumnValue<System.Guid>("WorkspaceId");
			}
			set {
				SetColumnValue("WorkspaceId", value);
			}
		}

		public string EntitySchemaCaption {
			get {
				return GetTypedColumnValue<string>("EntitySchemaCaption");
			}
			set {
				SetColumnValue("EntitySchemaCaption", value);
			}
		}

		public string EntitySchemaName {
			get {
				return GetTypedColumnValue<string>("EntitySchemaName");
			}
			set {
				SetColumnValue("EntitySchemaName", value);
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Builds the copy through the copy constructor, which hands the source to SysBaseEntity.
		/// </summary>
		public override object Clone()
		{
			return new VwSysSSPEntitySchemaAccessList(this);
		}

		#endregion

	}

}
