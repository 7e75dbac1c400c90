namespace Norlelia.Core.Entities
{

	#region Class: EntitySchemaEvents

	/// <summary>
	/// Events of an entity schema that a process may handle. The entity schema designer reads each
	/// <see cref="EntitySchemaEvent"/> from it by the name of the event's design-mode descriptor.
	/// </summary>
	public class EntitySchemaEvents
	{
	}

	#endregion

}
