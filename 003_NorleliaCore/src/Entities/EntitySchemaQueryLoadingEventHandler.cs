/*
 * Gives the signature of handlers that receive the sender and the loading event args of an entity
 * schema query.
 */
namespace Norlelia.Core.Entities
{
	public delegate void EntitySchemaQueryLoadingEventHandler(object sender, EntitySchemaQueryLoadingEventArgs e);
}
