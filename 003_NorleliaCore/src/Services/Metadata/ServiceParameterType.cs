namespace Norlelia.Services.Metadata
{
	#region Enum: ServiceParameterType

	/// <summary>
	/// Part of the request or response that a service parameter maps to.
	/// </summary>
	public enum ServiceParameterType
	{
	}

	#endregion
}
