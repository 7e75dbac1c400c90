/*
 * Empty subclass that exposes the core FilterResponse under the FiltersResponse name in this
 * namespace.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;
	using Nui.ServiceModel.DataContract.JsonConverters;
	using Norlelia.Core.ServiceModelContract;

	[DataContract]
	public class FiltersResponse : FilterResponse
	{
	}
}
