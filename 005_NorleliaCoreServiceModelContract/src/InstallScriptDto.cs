namespace Norlelia.Core.ServiceModelContract
{
	using System.Runtime.Serialization;

	#region Class: InstallScriptDto

	/// <summary>
	/// A script that runs before or after a package is installed, or before it is removed.
	/// </summary>
	[DataContract]
	public class InstallScriptDto
	{
	}

	#endregion
}
