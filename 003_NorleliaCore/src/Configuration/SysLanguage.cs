/*
 * Entity class for the SysLanguage schema; it adds nothing to its code-lookup base except binding
 * the schema name and giving Clone a copy constructor.
 */
namespace Norlelia.Core.Configuration {
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	#region Class: SysLanguage

	/// <summary>
	/// Язык интерфейса.
	/// </summary>
	public class SysLanguage : SysCodeLookup {

		public SysLanguage(UserConnection userConnection) : base(userConnection) {
			SchemaName = "SysLanguage";
		}

		public SysLanguage(SysLanguage source) : base(source) {
		}

		#region Methods: Public

		/// <summary>
		/// Returns a new instance made by the copy constructor.
		/// </summary>
		public override object Clone() {
			return new SysLanguage(this);
		}

		#endregion

	}

	#endregion

}
