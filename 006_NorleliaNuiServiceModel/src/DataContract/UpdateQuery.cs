/*
 * Update query request: filters from BaseFilterableQuery, QueryType fixed to Update, and
 * force-update and upsert flags.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using Norlelia.Core.Entities;

	[SspServiceAccess("UpdateQuery")]
	public class UpdateQuery : BaseFilterableQuery
	{
		#region Properties: Public

		public bool IsForceUpdate { get; set; }

		public bool IsUpsert { get; set; }
		
		#endregion

		public override QueryType QueryType => QueryType.Update;

		}
}
