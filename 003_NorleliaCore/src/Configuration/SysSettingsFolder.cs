/*
 * Entity for the SysSettingsFolder schema; SysSettings.SysFolder resolves to it, and Clone copies
 * it through the copy constructor.
 */
namespace Norlelia.Core.Configuration
{
	using Norlelia.Core;
	
	public class SysSettingsFolder : SysBaseFolder
	{
		#region Constructors: Public

		public SysSettingsFolder(UserConnection userConnection): base(userConnection) {
			SchemaName = "SysSettingsFolder";
		}

		public SysSettingsFolder(SysSettingsFolder source): base(source) {
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysSettingsFolder(this);
		}

		#endregion
	}
}
