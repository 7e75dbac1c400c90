namespace Norlelia.Core.Packages
{
	#region Enum: PackageSavingResult

	/// <summary>
	/// Result of saving packages; ordered by severity.
	/// </summary>
	public enum PackageSavingResult
	{
		Success = 0,
		Warning = 1,
		Error = 2
	}

	#endregion
}
