namespace Norlelia.Core
{
	using System;

	#region Class: LicManager

	/// <summary>
	/// Application manager of the licences: keeps the <see cref="LicHelper"/> of each user, an item a user
	/// (the item UId is the user Id).
	/// </summary>
	public class LicManager : Manager<ManagerItem<LicHelper>, LicHelper>
	{
		#region Fields: Private

		private readonly object _lock = new object();

		#endregion

		#region Properties: Public

		/// <summary>
		/// Whether the application runs in demo mode. There is no demo licence: always false.
		/// </summary>
		public bool IsDemoMode {
			get {
				return false;
			}
		}

		#endregion

		#region Methods: Protected

		protected override IManagerItemCollection<IManagerItem> CreateItemCollection() {
			return new ManagerItemCollection<ManagerItem<LicHelper>>();
		}

		protected override LicHelper InitializeInstance(ManagerItem<LicHelper> item) {
			return item.Instance;
		}

		protected override LicHelper InitializeSafeInstance(ManagerItem<LicHelper> item) {
			return item.Instance;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Forgets the licences read for the user.
		/// </summary>
		public void ClearUserLicenseCache(Guid userId) {
			lock (_lock) {
				if (FindItemByUId(userId) != null) {
					Items.RemoveItemByUId(userId);
				}
			}
		}

		/// <summary>
		/// Returns the licences kept for the user, or null.
		/// </summary>
		public LicHelper GetLicHelper(Guid userId) {
			lock (_lock) {
				ManagerItem<LicHelper> item = FindItemByUId(userId);
				return item == null ? null : item.Instance;
			}
		}

		/// <summary>
		/// Keeps the licences of the user.
		/// </summary>
		public void SetLicHelper(Guid userId, LicHelper licHelper) {
			lock (_lock) {
				ManagerItem<LicHelper> item = FindItemByUId(userId);
				if (item != null) {
					item.Instance = licHelper;
					return;
				}
				Add(new ManagerItem<LicHelper> {
					UId = userId,
					RealUId = userId,
					Name = userId.ToString("N"),
					Instance = licHelper
				});
			}
		}

		/// <summary>
		/// Reads the licences of the current user of the connection.
		/// </summary>
		public LicHelper CreateLicHelper(UserConnection userConnection, bool throwLicExceptions) {
			var licHelper = new LicHelper(userConnection);
			licHelper.Initialize(throwLicExceptions);
			return licHelper;
		}

		/// <summary>
		/// Returns the licences kept for the current user of the connection; reads and keeps them when there
		/// are none yet.
		/// </summary>
		public LicHelper GetInitializedLicHelper(UserConnection userConnection, bool throwLicExceptions) {
			Guid userId = userConnection.CurrentUser.Id;
			LicHelper licHelper = GetLicHelper(userId);
			if (licHelper != null && licHelper.IsInitialized) {
				licHelper.UserConnection = userConnection;
				return licHelper;
			}
			licHelper = CreateLicHelper(userConnection, throwLicExceptions);
			SetLicHelper(userId, licHelper);
			return licHelper;
		}

		#endregion
	}

	#endregion
}
