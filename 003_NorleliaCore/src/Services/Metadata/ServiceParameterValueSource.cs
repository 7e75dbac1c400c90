namespace Norlelia.Services.Metadata
{
	#region Enum: ServiceParameterValueSource

	/// <summary>
	/// Where the value of a service parameter comes from; None when it has no value.
	/// </summary>
	public enum ServiceParameterValueSource
	{
		None,
		Constant
	}

	#endregion
}
