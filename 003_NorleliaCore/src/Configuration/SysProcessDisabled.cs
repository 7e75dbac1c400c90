/*
 * Typed lookup entity for SysProcessDisabled that links a record to a schema through SysSchemaId
 * and loads the related SysSchema entity only when it is first read. Changing the id drops the
 * cached entity, and a caption write is passed on to the cached entity if one is loaded.
 */
namespace Norlelia.Core.Configuration {
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	#region Class: SysProcessDisabled

	/// <summary>
	/// Запрет запуска процесса для определенной сущности.
	/// </summary>
	public class SysProcessDisabled : SysBaseLookup {

		/// <summary>
		/// Cache for the SysSchema property; null means it is not loaded yet or was reset.
		/// </summary>
		private SysSchema _sysSchema = null;

		public SysProcessDisabled(UserConnection userConnection) : base(userConnection) {
			SchemaName = "SysProcessDisabled";
		}

		public SysProcessDisabled(SysProcessDisabled source) : base(source) {
		}

		#region Properties: Public

		public Guid SysSchemaId {
			get {
				return this.GetTypedColumnValue<Guid>("SysSchemaId");
			}
			set {
				SetColumnValue("SysSchemaId", value);
				// Drops the cached schema so that the next SysSchema read fetches the entity for
				// the new id.
				_sysSchema = null;
			}
		}

		/// <exclude/>
		public string SysSchemaCaption {
			get {
				return this.GetTypedColumnValue<string>("SysSchemaCaption");
			}
			set {
				SetColumnValue("SysSchemaCaption", value);
				if (_sysSchema != null) {
					// Keeps a loaded schema's caption in step with the column; if nothing is
					// cached, only the column changes.
					_sysSchema.Caption = value;
				}
			}
		}

		public SysSchema SysSchema {
			get {
				// Loads through LookupColumnEntities once; if the result is not a SysSchema, the
				// as cast gives null and the next read looks it up again.
				return _sysSchema ?? (_sysSchema = LookupColumnEntities.GetEntity("SysSchema") as SysSchema);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysProcessDisabled(this);
		}

		#endregion

	}

	#endregion

}
