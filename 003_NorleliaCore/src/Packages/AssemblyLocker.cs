/*
 * Locks and unlocks assembly package elements in two places: the lock held through LockerManager
 * and the locked status kept in the database through DBLockerManager. When locking, the database
 * flag is set only after the LockerManager lock succeeds; unlocking releases the LockerManager
 * lock and then clears the flag. The shorter constructors build default managers from the user
 * connection, and the shortest one passes true for useAppSettings.
 */
namespace Norlelia.Core.Packages {
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core.DB;
	using global::Common.Logging;

	/// <summary>
	/// Represents locker items.
	/// </summary>
	/// <seealso cref="Norlelia.Core.Packages.PackageElementLocker" />
	internal class AssemblyLocker : PackageElementLocker
	{
		#region Constructors: Public

		public AssemblyLocker(UserConnection userConnection, bool useAppSettings, ILockerManager lockerManager,
				IDBLockerManager dbLockerManager)
			: base(userConnection, useAppSettings, lockerManager, dbLockerManager) {
			// Sets the assembly-specific method name strings. The method is sealed, so this
			// constructor call cannot reach a further override.
			GenerateUnlockElementsMethodNames();
		}

		public AssemblyLocker(UserConnection userConnection, bool useAppSettings)
			: this(userConnection, useAppSettings, SourceControlUtilities.CreateLockerManager(userConnection),
				new WorkspaceUtilities(userConnection.AppConnection, userConnection.Workspace.Id)) {
		}

		public AssemblyLocker(UserConnection userConnection) : this(userConnection, true) { }

		#endregion

		#region Methods: Protected

		protected override sealed void GenerateUnlockElementsMethodNames() {
			// Format template with three placeholders; the second name below takes none.
			ContinueWithUnlockElementMethodName =
				"Norlelia.AjaxMethods.ContinueWithUnlockAssembly(\"{0}\",\"{1}\",\"{2}\")";
			ContinueWithUnlockElementsMethodName = "Norlelia.AjaxMethods.ContinueWithUnlockAssemblies()";
		}

		protected bool TryLockAssembly(string packageName, string elementName, out string errorMessage) {
			return LockerManager.TryLockAssembly(packageName, elementName, out errorMessage);
		}

		protected bool TryLockAssemblies(IEnumerable<PackageElementInfo> packageElementsInfo, out string errorMessage) {
			return LockerManager.TryLockAssemblies(packageElementsInfo, out errorMessage);
		}

		protected override bool TryLockElements(IEnumerable<PackageElementInfo> packageElementsInfo,
			IEnumerable<Guid> elementIds, out string errorMessage) {
			errorMessage = string.Empty;
			// A null or empty element list returns false without calling the locker or the
			// database, and errorMessage stays empty.
			if (!packageElementsInfo.IsNullOrEmpty() && TryLockElementsInSvnOnly(packageElementsInfo, out errorMessage)) {
				// The database flag is set for all element ids only after the locker call has
				// succeeded.
				DBLockerManager.SetElementsIsLockedStatus(elementIds, true, PackageStorageObjectType.Assembly);
				return true;
			}
			return false;
		}

		protected override void UnlockElements(IEnumerable<PackageElementInfo> packageElementsInfo,
			IEnumerable<Guid> elementIds) {
			LockerManager.UnlockElements(packageElementsInfo, PackageStorageObjectType.Assembly);
			DBLockerManager.SetElementsIsLockedStatus(elementIds, false, PackageStorageObjectType.Assembly);
		}

		internal override bool TryLockElementsInSvnOnly(IEnumerable<PackageElementInfo> packageElementsInfo,
			out string errorMessage) {
			// Passes TryLockAssemblies to the base overload as the lock delegate.
			return TryLockElementsInSvnOnly(packageElementsInfo, TryLockAssemblies, out errorMessage);
		}

		protected internal override bool TryLockElement(string packageName, string elementName, Guid elementId,
			out string errorMessage) {
			// The base overload receives the single-assembly lock and a callback that marks this
			// element as locked in the database.
			return TryLockElement(packageName, elementName, elementId,
				() => DBLockerManager.SetAssemblyIsLockedStatus(elementId, true),
				TryLockAssembly, out errorMessage);
		}

		#endregion

		#region Methods: Public

		public override bool ElementExists(string packageName, string elementName) {
			return LockerManager.AssemblyExists(packageName, elementName);
		}

		public override void UnlockElement(string packageName, string elementName, Guid elementId) {
			// The locker releases the assembly before the database flag is cleared.
			LockerManager.UnlockAssembly(packageName, elementName);
			DBLockerManager.SetAssemblyIsLockedStatus(elementId, false);
		}

		#endregion
	}
}
