namespace Norlelia.Core.Configuration
{

	#region Enum: ValidateResultType

	/// <summary>
	/// Result of checking the name and password of a user.
	/// </summary>
	public enum ValidateResultType
	{
		Ok,
		InvalidNameOrPassword,
		UserIsNotActive
	}

	#endregion

}
