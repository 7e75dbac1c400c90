/*
 * Two event-argument classes, each carrying a single configuration entity to event subscribers:
 * one carries a SysLicPackage and the other a SysLic. Each stores the value given to its
 * constructor in a readonly field and exposes it through a get-only property.
 */
using System;

namespace Norlelia.Core.Configuration
{
	#region Class: SysPackageLoadEventArgs

	/// <exclude />
	public class SysPackageLoadEventArgs : EventArgs
	{

		#region Constructors: Public

		public SysPackageLoadEventArgs(SysLicPackage sysLicPackage) {
			_sysLicPackage = sysLicPackage;
		}

		#endregion

		#region Properties: Public

		private readonly SysLicPackage _sysLicPackage;
		public SysLicPackage SysLicPackage {
			get {
				return _sysLicPackage;
			}
		}

		#endregion

	}

	#endregion

	#region Class: LicLoadEventArgs

	/// <exclude />
	public class LicLoadEventArgs : EventArgs
	{

		#region Constructors: Public

		public LicLoadEventArgs(SysLic lic) {
			_lic = lic;
		}

		#endregion

		#region Properties: Public

		private readonly SysLic _lic;
		public SysLic Lic {
			get {
				return _lic;
			}
		}

		#endregion

	}

	#endregion

}
