namespace Norlelia.Services.Metadata
{
	#region Enum: AuthType

	/// <summary>
	/// Way a service signs a caller in; None when the service needs no sign-in.
	/// </summary>
	public enum AuthType
	{
		None,
		Basic,
		Digest,
		OAuth20
	}

	#endregion
}
