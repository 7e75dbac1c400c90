namespace Norlelia.Core.Applications.Abstractions.Sellezon
{
	using System.Runtime.Serialization;

	#region Class: ApplicationGenerationResult

	/// <summary>
	/// Result of generating the content of a new application, sent back with the created application.
	/// </summary>
	[DataContract]
	public class ApplicationGenerationResult
	{
	}

	#endregion
}
