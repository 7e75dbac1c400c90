/*
 * Request carrying one entity schema name, sent under the JSON key entitySchemaName.
 */
namespace Norlelia.Core.ServiceModelContract.AdvancedFilters
{
	using System.Runtime.Serialization;

	[DataContract]
	public class GetAdvancedFiltersRequest
	{
		[DataMember(Name = "entitySchemaName")]
		public string EntitySchemaName { get; set; }
	}
}
