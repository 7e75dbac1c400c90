namespace Norlelia.Common
{

	#region Enum: ResourceItemType

	/// <summary>
	/// Type of a resource or of the resources of a group.
	/// </summary>
	public enum ResourceItemType
	{
		/// <summary>Not set: taken from the parent group.</summary>
		None = 0,
		/// <summary>A string.</summary>
		String = 1,
		/// <summary>An image.</summary>
		Image = 2,
		/// <summary>A group of resources.</summary>
		Group = 3,
		/// <summary>A value kept with the resource itself.</summary>
		Local = 4
	}

	#endregion

}
