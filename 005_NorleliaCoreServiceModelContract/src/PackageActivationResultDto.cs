namespace Norlelia.Core.ServiceModelContract
{
	using System.Runtime.Serialization;

	#region Class: PackageActivationResultDto

	/// <summary>
	/// Result of activating or deactivating one package.
	/// </summary>
	[DataContract]
	public class PackageActivationResultDto
	{
	}

	#endregion
}
