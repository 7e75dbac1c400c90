namespace Norlelia.Core.Packages
{
	using System.Collections.Generic;

	#region Interface: IBuildItem

	/// <summary>
	/// An item of a build that may depend on others.
	/// </summary>
	public interface IBuildItem
	{
		string ItemName { get; }

		IEnumerable<IBuildItem> DependsOn { get; }

		bool NeedBuild { get; set; }
	}

	#endregion
}
