/*
 * Pairs a package with its state and a dependency list that starts empty and is filled by callers.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;

	[DebuggerDisplay("Package={Package};State={State}")]
	public class PackageStoreInfo
	{
		public PackageStoreInfo(Package package, PackageState state) {
			Package = package;
			State = state;
			DependsOn = new List<PackageStoreInfo>();
		}

		public Package Package {
			get;
			private set;
		}

		public PackageState State {
			get;
			private set;
		}

		/// <summary>
		/// Ready only when the state is neither Undefined nor Virtual and the package has a version
		/// other than EmptyVersion.
		/// </summary>
		public bool IsReady {
			get {
				if (State == PackageState.Undefined || State == PackageState.Virtual) {
					return false;
				}
				if (Package.Version == Package.EmptyVersion) {
					return false;
				}
				return true;
			}
		}

		public ICollection<PackageStoreInfo> DependsOn {
			get;
			private set;
		}
	}
}
