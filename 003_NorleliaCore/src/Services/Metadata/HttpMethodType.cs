namespace Norlelia.Services.Metadata
{
	#region Enum: HttpMethodType

	/// <summary>
	/// HTTP method a service method is called by.
	/// </summary>
	public enum HttpMethodType
	{
	}

	#endregion
}
