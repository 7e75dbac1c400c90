namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System.Runtime.Serialization;

	#region Class: EntitySchemaColumnDto

	/// <summary>
	/// A column of an entity schema in the schema designer.
	/// </summary>
	[DataContract]
	public class EntitySchemaColumnDto : MetaItemDto
	{
	}

	#endregion
}
