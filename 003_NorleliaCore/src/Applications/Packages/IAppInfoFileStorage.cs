namespace Norlelia.Core.Applications.Packages
{
	using System.Collections.Generic;
	using Norlelia.Core.Packages;

	#region Interface: IAppInfoFileStorage

	/// <summary>
	/// Reads the application descriptors that packages carry.
	/// </summary>
	public interface IAppInfoFileStorage
	{
		/// <summary>
		/// Reads the application descriptors of <paramref name="packages"/>; false when they carry none.
		/// </summary>
		bool TryReadAppInfos(IEnumerable<Package> packages, out IEnumerable<AppInfo> appInfos);
	}

	#endregion
}
