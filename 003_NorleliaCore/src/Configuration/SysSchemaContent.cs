namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.DB;

	#region Class: SysSchemaContent

	/// <summary>
	/// One of the contents (code, scripts, styles) of the schemas of the packages.
	/// </summary>
	public class SysSchemaContent : SysBaseEntity
	{

		#region Constructors: Public

		public SysSchemaContent(UserConnection userConnection) : base(userConnection)
		{
			SchemaName = "SysSchemaContent";
			// A core schema: found by the system entity schema manager, not among the schemas of the packages.
			EntitySchemaManagerName = "SystemEntitySchemaManager";
		}

		public SysSchemaContent(SysSchemaContent source) : base(source)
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

		public int ContentType {
			get {
				return GetTypedColumnValue<int>("ContentType");
			}
			set {
				SetColumnValue("ContentType", value);
			}
		}

		public byte[] Content {
			get {
				return GetBytesValue("Content");
			}
			set {
				SetBytesValue("Content", value);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysSchemaContent(this);
		}

		#endregion

	}

	#endregion

}
