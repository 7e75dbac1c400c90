namespace Norlelia.Core.ServiceModelContract
{
	#region Enum: PackageType

	/// <summary>
	/// Kind of a workspace package.
	/// </summary>
	public enum PackageType
	{
		/// <summary>A package of schemas and data.</summary>
		General = 0
	}

	#endregion
}
