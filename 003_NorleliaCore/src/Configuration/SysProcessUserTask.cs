/*
 * Defines the SysProcessUserTask entity, which has two typed properties backed by the columns
 * SysUserTaskSchemaUId and Position. Each accessor reads or writes the column of the same name.
 */
namespace Norlelia.Core.Configuration {
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Factories;
	using Norlelia.Core.Process;
	using Norlelia.Core.Process.Configuration;

	#region Class: SysProcessUserTask

	/// <exclude/>
	public class SysProcessUserTask : SysBaseEntity
	{
		#region Constructors: Public
		public SysProcessUserTask(UserConnection userConnection) : base(userConnection) {
			SchemaName = "SysProcessUserTask";
		}

		public SysProcessUserTask(SysProcessUserTask source) : base(source) {
		}
		#endregion

		#region Properties: Public

		/// <summary>
		/// This is a plain Guid column with no cached lookup entity, unlike the Id properties in
		/// the other entities here.
		/// </summary>
		public System.Guid SysUserTaskSchemaUId {
			get {
				return this.GetTypedColumnValue<System.Guid>("SysUserTaskSchemaUId");
			}
			set {
				SetColumnValue("SysUserTaskSchemaUId", value);
			}
		}

		/// <summary>
		/// Reads the column as int through GetTypedColumnValue.
		/// </summary>
		public int Position {
			get {
				return this.GetTypedColumnValue<int>("Position");
			}
			set {
				SetColumnValue("Position", value);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysProcessUserTask(this);
		}

		#endregion
	}

	#endregion

}
