namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;

	#region Class: PackageElementLocker

	/// <summary>
	/// Locks elements of packages of one type in source control and marks them locked in the
	/// workspace database.
	/// </summary>
	internal abstract class PackageElementLocker
	{

		#region Delegates: Protected

		protected delegate bool TryLockElementsMethod(IEnumerable<PackageElementInfo> packageElementsInfo,
			out string errorMessage);

		protected delegate bool TryLockElementMethod(string packageName, string elementName, out string errorMessage);

		#endregion

		#region Constructors: Protected

		protected PackageElementLocker(UserConnection userConnection, bool useAppSettings, ILockerManager lockerManager,
				IDBLockerManager dbLockerManager) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			UserConnection = userConnection;
			UseAppSettings = useAppSettings;
			LockerManager = lockerManager;
			DBLockerManager = dbLockerManager;
		}

		#endregion

		#region Properties: Protected

		protected UserConnection UserConnection { get; private set; }

		/// <summary>
		/// Whether the locker was made with the settings of the application.
		/// </summary>
		protected bool UseAppSettings { get; private set; }

		protected ILockerManager LockerManager { get; private set; }

		protected IDBLockerManager DBLockerManager { get; private set; }

		#endregion

		#region Properties: Public

		/// <summary>
		/// Client script that continues after unlocking one element ({0} package, {1} element, {2} id).
		/// </summary>
		public string ContinueWithUnlockElementMethodName { get; protected set; }

		/// <summary>
		/// Client script that continues after unlocking the elements.
		/// </summary>
		public string ContinueWithUnlockElementsMethodName { get; protected set; }

		#endregion

		#region Methods: Protected

		protected abstract void GenerateUnlockElementsMethodNames();

		protected abstract bool TryLockElements(IEnumerable<PackageElementInfo> packageElementsInfo,
			IEnumerable<Guid> elementIds, out string errorMessage);

		protected abstract void UnlockElements(IEnumerable<PackageElementInfo> packageElementsInfo,
			IEnumerable<Guid> elementIds);

		/// <summary>
		/// Locks the elements in source control only; an empty list locks nothing and succeeds.
		/// </summary>
		protected bool TryLockElementsInSvnOnly(IEnumerable<PackageElementInfo> packageElementsInfo,
				TryLockElementsMethod tryLockElements, out string errorMessage) {
			errorMessage = string.Empty;
			if (packageElementsInfo.IsNullOrEmpty()) {
				return true;
			}
			return tryLockElements(packageElementsInfo, out errorMessage);
		}

		/// <summary>
		/// Locks the element in source control and then, on success, marks it locked in the database.
		/// </summary>
		protected bool TryLockElement(string packageName, string elementName, Guid elementId, Action setDBLock,
				TryLockElementMethod tryLockElement, out string errorMessage) {
			if (!tryLockElement(packageName, elementName, out errorMessage)) {
				return false;
			}
			setDBLock();
			return true;
		}

		#endregion

		#region Methods: Internal

		internal abstract bool TryLockElementsInSvnOnly(IEnumerable<PackageElementInfo> packageElementsInfo,
			out string errorMessage);

		/// <summary>
		/// Locks in source control only the elements that already exist there.
		/// </summary>
		internal bool TryLockExistingElementsInSvnOnly(IEnumerable<PackageElementInfo> packageElementsInfo,
				out string errorMessage) {
			List<PackageElementInfo> existingElements = packageElementsInfo
				.Where(info => ElementExists(info.PackageName, info.ElementName))
				.ToList();
			return TryLockElementsInSvnOnly(existingElements, out errorMessage);
		}

		protected internal abstract bool TryLockElement(string packageName, string elementName, Guid elementId,
			out string errorMessage);

		#endregion

		#region Methods: Public

		public abstract bool ElementExists(string packageName, string elementName);

		public abstract void UnlockElement(string packageName, string elementName, Guid elementId);

		/// <summary>
		/// Locks the elements in source control.
		/// </summary>
		public bool TryLockElements(IEnumerable<PackageElementInfo> packageElementsInfo, out string errorMessage) {
			return TryLockElementsInSvnOnly(packageElementsInfo, out errorMessage);
		}

		/// <summary>
		/// Locks the element named in source control.
		/// </summary>
		public bool TryLockElement(PackageElementInfo elementInfo, out string errorMessage) {
			return TryLockElementsInSvnOnly(new[] { elementInfo }, out errorMessage);
		}

		public bool GetIsPackageElementHasForeignLock(string packageName, string elementName,
				PackageStorageObjectType elementType) {
			return LockerManager.GetIsPackageElementHasForeignLock(packageName, elementName, elementType);
		}

		#endregion

	}

	#endregion
}
