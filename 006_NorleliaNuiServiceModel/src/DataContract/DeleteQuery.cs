/*
 * Delete query request: filters come from BaseFilterableQuery and QueryType is fixed to Delete.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using Norlelia.Core.Entities;

	#region DeleteQuery

	[SspServiceAccess("DeleteQuery")]
	public class DeleteQuery : BaseFilterableQuery
	{
		public override QueryType QueryType => QueryType.Delete;
	}

	#endregion
}
