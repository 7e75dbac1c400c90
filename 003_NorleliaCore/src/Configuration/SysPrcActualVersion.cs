/*
 * Typed entity for the SysPrcActualVersion schema that exposes two Guid columns,
 * RootVersionSchemaId and ActualVersionSchemaId, as properties that read and write the base column
 * store by column name.
 */
namespace Norlelia.Core.Configuration {
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	#region Class: SysPrcActualVersion

	/// <summary>
	/// Sys_PrcActualVersion.
	/// </summary>
	public class SysPrcActualVersion : SysBaseEntity {

		#region Constructors: Public

		/// <summary>
		/// Sets SchemaName so the base resolves columns against the SysPrcActualVersion schema; the
		/// copy constructor does not set it itself.
		/// </summary>
		public SysPrcActualVersion(UserConnection userConnection) : base(userConnection) {
			SchemaName = "SysPrcActualVersion";
		}

		public SysPrcActualVersion(SysPrcActualVersion source) : base(source) {
		}

		#endregion

		#region Properties: Public

		public Guid RootVersionSchemaId {
			get {
				return this.GetTypedColumnValue<Guid>("RootVersionSchemaId");
			}
			set {
				SetColumnValue("RootVersionSchemaId", value);
			}
		}

		public Guid ActualVersionSchemaId {
			get {
				return this.GetTypedColumnValue<Guid>("ActualVersionSchemaId");
			}
			set {
				SetColumnValue("ActualVersionSchemaId", value);
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns a new instance made by the copy constructor, typed as object as the override
		/// requires.
		/// </summary>
		public override object Clone() {
			return new SysPrcActualVersion(this);
		}

		#endregion

	}

	#endregion

}
