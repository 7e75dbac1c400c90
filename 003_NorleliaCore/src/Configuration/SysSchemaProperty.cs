namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.DB;

	#region Class: SysSchemaProperty

	/// <summary>
	/// One of the extra properties of the schemas of the packages.
	/// </summary>
	public class SysSchemaProperty : SysBaseEntity
	{

		#region Constructors: Public

		public SysSchemaProperty(UserConnection userConnection) : base(userConnection)
		{
			SchemaName = "SysSchemaProperty";
			// A core schema: found by the system entity schema manager, not among the schemas of the packages.
			EntitySchemaManagerName = "SystemEntitySchemaManager";
		}

		public SysSchemaProperty(SysSchemaProperty source) : base(source)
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

		public string Name {
			get {
				return GetTypedColumnValue<string>("Name");
			}
			set {
				SetColumnValue("Name", value);
			}
		}

		public string Value {
			get {
				return GetTypedColumnValue<string>("Value");
			}
			set {
				SetColumnValue("Value", value);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysSchemaProperty(this);
		}

		#endregion

	}

	#endregion

}
