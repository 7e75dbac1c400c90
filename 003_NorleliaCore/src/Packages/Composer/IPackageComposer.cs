namespace Norlelia.Core.Packages.Composer
{
	using System;
	using System.Collections.Generic;

	#region Interface: IPackageComposer

	/// <summary>
	/// Composes two sets of packages.
	/// </summary>
	public interface IPackageComposer
	{
		IEnumerable<Package> Compose(IEnumerable<Package> source, IEnumerable<Package> target);
	}

	#endregion
}
