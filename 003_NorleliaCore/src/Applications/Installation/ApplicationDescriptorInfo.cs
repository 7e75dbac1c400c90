namespace Norlelia.Core.Applications.Installation
{
	using System.Runtime.Serialization;

	#region Class: ApplicationDescriptorInfo

	/// <summary>
	/// Descriptor of an application that the client sends to learn whether it can be installed.
	/// </summary>
	[DataContract]
	public class ApplicationDescriptorInfo
	{
	}

	#endregion
}
