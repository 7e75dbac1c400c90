/*
 * Interface exposing one read-only value, the WorkspaceId Guid.
 */
namespace Norlelia.Core
{
	using System;

	#region Interface: IAppInfo

	public interface IAppInfo
	{

		#region Properties: Public

		Guid WorkspaceId { get; }

		#endregion

	}

	#endregion
}
