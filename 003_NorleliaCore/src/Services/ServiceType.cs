namespace Norlelia.Services
{
	#region Enum: ServiceType

	/// <summary>
	/// Kind of a web service that a service schema describes (the protocol its methods are called by).
	/// </summary>
	public enum ServiceType
	{
	}

	#endregion
}
