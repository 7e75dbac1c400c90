namespace Norlelia.Core.Packages.DependencyActualizer
{
	#region Interface: IPackageElementDependency

	/// <summary>
	/// An element that a design item needs from another package, so that the item's package must depend on it.
	/// </summary>
	public interface IPackageElementDependency
	{
	}

	#endregion
}
