namespace Norlelia.Core.Applications.Installation
{
	using System.Runtime.Serialization;

	#region Class: ContentValidationError

	/// <summary>
	/// An error found in the content of a package being installed.
	/// </summary>
	[DataContract]
	public class ContentValidationError
	{
	}

	#endregion
}
