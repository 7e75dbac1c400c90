/*
 * List of DataItem-derived elements, serialized as a collection contract in the shared service
 * namespace.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[CollectionDataContractAttribute(Namespace = "http://Norlelia.WebApp.ServiceModel")]
	public class DataItemCollection<T> : List<T>
		where T : DataItem
	{
	}
}
