/*
 * Response holding advanced filter items, with the common fields inherited from BaseResponse.
 */
namespace Norlelia.Core.ServiceModelContract.AdvancedFilters
{
	using System.Runtime.Serialization;

	[DataContract]
	public class AdvancedFiltersResponse : BaseResponse
	{

		/// <summary>
		/// Serialized under the JSON key items, not filters.
		/// </summary>
		[DataMember(Name = "items")]
		public AdvancedFilterDto[] Filters { get; set; }
	}
}
