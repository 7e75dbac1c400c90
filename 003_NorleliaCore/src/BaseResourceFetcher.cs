namespace Norlelia.Core
{
	using System.Drawing;
	using Norlelia.Common;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Configuration;


	/// <summary>
	/// Контракт для управления ресурсами.
	/// </summary>
	public abstract class BaseResourceFetcher
	{

		#region Methods: Protected

			/// <summary>
			/// Converts a stored resource to bytes. Image and NorleliaImage are serialized; any
			/// other type is cast to byte[], which throws if it is something else. Returns null
			/// when the resource is not found.
			/// </summary>
			protected static byte[] GetResourceFromGeneralResources(string resourceManagerName, string resourceName) {
				object result;
				if (GeneralResourceStorage.TryGetObject(resourceManagerName, resourceName, out result)) {
					if (result is Image) {
						return GraphicUtilities.ToByteArray((Image)result);
					}
					if (result is NorleliaImage) {
						return ((NorleliaImage)result).ToByteArray();
					}
					return (byte[])result;
				}
				return null;
			}
		#endregion

		#region Methods: Public

			public abstract byte[] Fetch();

			public abstract string GetResourceUniqueIdentity();

			/// <summary>
			/// Fetched results are cacheable by default. Subclasses whose content depends on the
			/// user return false.
			/// </summary>
			public virtual bool IsCacheable {
				get {
					return true;
				}
			}

			public string ResourceType {
				get;
				set;
			}
		#endregion
	}

	public abstract class UserLevelResource: BaseResourceFetcher
	{
		#region Fields: Private

		private readonly UserConnection _userConnection;
		#endregion

		protected UserLevelResource(UserConnection userConnection) {
			_userConnection = userConnection;
		}

		/// <summary>
		/// User-level content differs per user, so it is never cached.
		/// </summary>
		public override bool IsCacheable {
			get {
				return false;
			}
		}

		/// <summary>
		/// Every access sets the shared resource culture to the current user's culture before
		/// returning the connection, so resources read later resolve in that language.
		/// </summary>
		public UserConnection UserConnection {
			get {
				GeneralResourceStorage.CurrentCulture = _userConnection.CurrentUser.Culture;
				return _userConnection;
			}
		}
	}

	public abstract class WorkspaceLevelResource: BaseResourceFetcher
	{
		#region Fields: Private

		private readonly SysWorkspace _workspace;
		#endregion

		protected WorkspaceLevelResource(SysWorkspace workspace) {
			_workspace = workspace;
		}


		public SysWorkspace Workspace {
			get {
				return _workspace;
			}
		}

	}
}
