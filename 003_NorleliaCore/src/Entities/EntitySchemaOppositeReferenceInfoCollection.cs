namespace Norlelia.Core.Entities
{
	using System.Collections.ObjectModel;

	#region Class: EntitySchemaOppositeReferenceInfoCollection

	/// <summary>
	/// The lookup columns of other schemas that reference a schema.
	/// </summary>
	public class EntitySchemaOppositeReferenceInfoCollection : Collection<EntitySchemaOppositeReferenceInfo>
	{
	}

	#endregion
}
