/*
 * Base class for data providers. Initialize stores the AppConnection. Provider is reached through
 * that connection, and Manager through ManagerItem, so both must be set before these properties
 * are read.
 */
namespace Norlelia.Core
{
	#region Class: DataProvider

	/// <summary>
	/// Represents data provider for service model.
	/// </summary>
	public abstract class DataProvider : IManagerItemInstance
	{
		#region Properties: Public

		private AppConnection _appConnection;
		public AppConnection AppConnection {
			get {
				return _appConnection;
			}
		}

		private ManagerProvider _provider;
		public ManagerProvider Provider {
			get {
				// Caches the connection's AppManagerProvider on first read. Reading this before
				// Initialize throws, because the connection is still null.
				return _provider ?? (_provider = AppConnection.AppManagerProvider);
			}
		}
		
		public IManagerItem ManagerItem {
			get;
			set;
		}
		
		public IManager Manager {
			get {
				return ManagerItem.Manager;
			}
		}
		
		#endregion

		#region Methods: Public

		public void Initialize(AppConnection appConnection) {
			_appConnection = appConnection;
		}
		
		#endregion
	}
	#endregion
}
