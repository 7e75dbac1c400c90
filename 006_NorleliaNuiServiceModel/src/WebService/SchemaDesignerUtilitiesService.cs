/*
 * Service telling the designer which of a package's schemas hold a foreign lock in source control.
 * The workspace utilities and locker manager are created on first use and reused for the life of
 * the instance.
 */
namespace Norlelia.Nui.ServiceModel.WebService
{
	using System;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.Packages;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Nui.ServiceModel.Extensions;
	using ServiceStack.ServiceHost;

	#region Class: SchemaDesignerUtilitiesService

	/// <summary>
	/// Service for schema designer utilities.
	/// </summary>
	public class SchemaDesignerUtilitiesService : BaseService
	{
		#region Fields: Private

		private WorkspaceUtilities _workspaceUtilities;
		private ILockerManager _lockerManager;

		#endregion

		#region Properties: Protected

		protected virtual WorkspaceUtilities WorkspaceUtilities =>
			_workspaceUtilities ?? (_workspaceUtilities = new WorkspaceUtilities(UserConnection.AppConnection));

		protected virtual ILockerManager LockerManager => _lockerManager
			?? (_lockerManager = SourceControlUtilities.CreateLockerManager(UserConnection));

		#endregion

		#region Methods: Public

		/// <exclude/>
		public GetSchemasWithForeignLockResponse Post(GetSchemasWithForeignLockRequest request) {
			try {
				string packageName = WorkspaceUtilities.GetPackageNameByUId(request.PackageUId, UserConnection);
				// ToArray runs the lock checks inside the try, so their exceptions reach the
				// handlers below.
				var schemasWithForeignLock = request.Schemas.Where(x => LockerManager.GetIsPackageElementHasForeignLock(
						packageName, x, PackageStorageObjectType.Schema)).ToArray();
				return new GetSchemasWithForeignLockResponse {
					Success = true,
					LockedSchemas = schemasWithForeignLock
				};
			} catch (SourceControlSecurityException) {
				return new GetSchemasWithForeignLockResponse {
					Success = true
				};
			} catch (Exception e) {
				return new GetSchemasWithForeignLockResponse {
					ErrorInfo = new ErrorInfo {
						ErrorCode = e.ToErrorCode(),
						Message = e.Message,
						StackTrace = e.StackTrace
					}
				};
			}
		}

		#endregion
	}

	#endregion
}
