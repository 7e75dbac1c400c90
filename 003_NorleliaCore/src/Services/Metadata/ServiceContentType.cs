namespace Norlelia.Services.Metadata
{
	#region Enum: ServiceContentType

	/// <summary>
	/// Format of the body of a service method request or response.
	/// </summary>
	public enum ServiceContentType
	{
	}

	#endregion
}
