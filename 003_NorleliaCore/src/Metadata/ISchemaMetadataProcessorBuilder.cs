/*
 * Subscribes a callback to the processors' different-content event, and returns a metadata
 * processor for a schema manager name.
 */
using System;
namespace Norlelia.Core.Metadata
{
	internal interface ISchemaMetadataProcessorBuilder
	{
		void SubscribeProcessorDifferentSchemaContentEvent(Action<object, DifferentSchemaContentEventArgs> subscriber);
		ISchemaMetadataProcessor GetSchemaMetadataProcessor(string schemaManagerName);
	}
}
