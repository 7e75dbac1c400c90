namespace Norlelia.Core.Packages.Operations
{
	using System;
	using System.Collections.Generic;

	#region Interface: ISystemPackageLoader

	/// <summary>
	/// Loads the packages installed in the workspace.
	/// </summary>
	public interface ISystemPackageLoader : IPackageLoader
	{
	}

	#endregion
}
