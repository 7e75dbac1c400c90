namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Представляет данные дизайнера схем исходного кода.
	/// </summary>
	[DataContract]
	public class SourceCodeSchemaDesignSchemaDto : BaseDesignSchemaDto 
	{
	}
}
