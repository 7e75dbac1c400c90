/*
 * Locks and unlocks the data of package schemas in two places: the source control working copy
 * through LockerManager, and the workspace database, where DBLockerManager records a locked flag.
 * Locking several elements sets the database flags only after the source control lock succeeds.
 * Unlocking clears both places in turn. The constructors supply default managers built from the
 * user connection and set the client method names used to continue an unlock.
 */
namespace Norlelia.Core.Packages {
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core;

	#endregion

	#region Class: SchemaDataLocker

	/// <summary>
	/// Locks data of schemas of packages in source control and in the workspace database.
	/// </summary>
	internal class SchemaDataLocker : PackageElementLocker {

		#region Constructors: Public

		public SchemaDataLocker(UserConnection userConnection, bool useAppSettings,
				ILockerManager lockerManager, IDBLockerManager dbLockerManager)
				: base(userConnection, useAppSettings, lockerManager, dbLockerManager) {
			// GenerateUnlockElementsMethodNames is a sealed override, so calling it from the
			// constructor cannot reach a further override; it fills both method name properties
			// before any lock or unlock runs.
			GenerateUnlockElementsMethodNames();
		}

		/// <summary>
		/// By default the source control locker manager is built from the user connection, and a
		/// WorkspaceUtilities for the current workspace serves as the database locker manager.
		/// </summary>
		public SchemaDataLocker(UserConnection userConnection, bool useAppSettings)
				: this(userConnection, useAppSettings, SourceControlUtilities.CreateLockerManager(userConnection),
					new WorkspaceUtilities(userConnection.AppConnection, userConnection.Workspace.Id)) { }

		public SchemaDataLocker(UserConnection userConnection)
				: this(userConnection, true) { }

		#endregion

		#region Methods: Protected

		protected sealed override void GenerateUnlockElementsMethodNames() {
			ContinueWithUnlockElementMethodName =
				@"Norlelia.AjaxMethods.ContinueWithUnlockSchemaData(""{0}"",""{1}"",""{2}"")";
			ContinueWithUnlockElementsMethodName = @"Norlelia.AjaxMethods.ContinueWithUnlockSchemaDatas()";
		}

		protected override bool TryLockElements(IEnumerable<PackageElementInfo> packageElementsInfo,
				IEnumerable<Guid> elementIds, out string errorMessage) {
			errorMessage = string.Empty;
			// A null or empty element list returns false with an empty error message and touches
			// neither store. Because the database flags follow a successful source control lock, a
			// refused lock leaves the database unchanged.
			if (!packageElementsInfo.IsNullOrEmpty() && TryLockElementsInSvnOnly(packageElementsInfo, out errorMessage)) {
				DBLockerManager.SetElementsIsLockedStatus(elementIds, true, PackageStorageObjectType.Data);
				return true;
			}
			return false;
		}

		protected override void UnlockElements(IEnumerable<PackageElementInfo> packageElementsInfo,
				IEnumerable<Guid> elementIds) {
			// Source control is unlocked before the database flags are cleared, so an exception
			// here leaves the elements still marked locked in the database.
			LockerManager.UnlockElements(packageElementsInfo, PackageStorageObjectType.Data);
			DBLockerManager.SetElementsIsLockedStatus(elementIds, false, PackageStorageObjectType.Data);
		}

		#endregion

		#region Methods: Internal

		internal override bool TryLockElementsInSvnOnly(IEnumerable<PackageElementInfo> packageElementsInfo,
				out string errorMessage) {
			return TryLockElementsInSvnOnly(packageElementsInfo, LockerManager.TryLockSchemaDatas, out errorMessage);
		}

		protected internal override bool TryLockElement(string packageName, string elementName, Guid elementId,
				out string errorMessage) {
			// The lambda that sets the database flag and the source control lock method are both
			// passed to the base helper; that helper decides whether the lambda runs.
			return TryLockElement(packageName, elementName, elementId,
				() => DBLockerManager.SetSchemaDataIsLockedStatus(elementId, true), LockerManager.TryLockSchemaData, out errorMessage);
		}

		#endregion

		#region Methods: Public

		public override bool ElementExists(string packageName, string elementName) {
			return LockerManager.SchemaDataExists(packageName, elementName);
		}

		public override void UnlockElement(string packageName, string elementName, Guid elementId) {
			LockerManager.UnlockSchemaData(packageName, elementName);
			// The database flag is cleared only after the source control unlock returns without
			// throwing.
			DBLockerManager.SetSchemaDataIsLockedStatus(elementId, false);
		}

		#endregion

	}

	#endregion
}
