/*
 * Hands out one SchemaResourceManager per manager name, creating it on first request with the
 * workspace's system user connection and keeping it in a collection. Invalidate drops a manager,
 * so the next request builds a fresh one with an empty cache.
 */
namespace Norlelia.Core
{
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Factories;

	public class SchemaResourceStorage : IResourceStorage
	{
		#region Fields: Private

		private SysWorkspace _workspace;

		private UserConnection _sysUserConnection;

		private readonly ResourceManagerCollection _managers = new ResourceManagerCollection();

		#endregion

		#region Constructor: Public

		public SchemaResourceStorage(SysWorkspace workspace) {
			ValidateUtilities.CheckArgumentNull(workspace, "workspace");
			Initialize(workspace);
		}

		#endregion

		#region Properties: Public

		public ResourceManagerCollection Managers {
			get {
				return _managers;
			}
		}

		#endregion

		#region Methods: Private

		private void Initialize(SysWorkspace workspace) {
			_workspace = workspace;
			_sysUserConnection = _workspace.AppConnection.SystemUserConnection;
		}

		#endregion

		#region Methods: Public
		
		/// <summary>
		/// Reuses a manager found by name; otherwise it creates, registers and returns a new one,
		/// so repeat calls share that manager's cache.
		/// </summary>
		public IResourceManager GetManager(string managerName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(managerName, "managerName");
			IResourceManager schemaManager = Managers.FindByName(managerName);
			if (schemaManager != null) {
				return schemaManager;
			}
			schemaManager = new SchemaResourceManager(_sysUserConnection, managerName);
			Managers.Add(schemaManager);
			return schemaManager;
		}

		public void Invalidate(string managerName) {
			Managers.Remove(managerName);
		}

		#endregion
	}
}
