/*
 * Locks and unlocks package SQL scripts in two places: the source control locker manager and the
 * database lock flag. A batch lock goes to source control first and sets the database flag only if
 * that succeeds. Unlocking clears source control first, then the database. The shorter
 * constructors default to using app settings and build both managers from the user connection and
 * its workspace.
 */
namespace Norlelia.Core.Packages {
	#region Using Directives

	using Norlelia.Common;
	using Norlelia.Core;
	using System;
	using System.Collections.Generic;

	#endregion

	internal class SqlScriptLocker : PackageElementLocker {

		#region Constructors: Public

		public SqlScriptLocker(UserConnection userConnection, bool useAppSettings,
				ILockerManager lockerManager, IDBLockerManager dbLockerManager)
				: base(userConnection, useAppSettings, lockerManager, dbLockerManager) {
			// Runs in the constructor, so the unlock continuation method names are set before any
			// lock call.
			GenerateUnlockElementsMethodNames();
		}

		public SqlScriptLocker(UserConnection userConnection, bool useAppSettings)
				: this(userConnection, useAppSettings, SourceControlUtilities.CreateLockerManager(userConnection),
					new WorkspaceUtilities(userConnection.AppConnection, userConnection.Workspace.Id)) { }

		public SqlScriptLocker(UserConnection userConnection)
				: this(userConnection, true) { }

		#endregion

		#region Methods: Protected

		protected sealed override void GenerateUnlockElementsMethodNames() {
			// The single-script template has three placeholders; the batch form takes no
			// arguments.
			ContinueWithUnlockElementMethodName =
				@"Norlelia.AjaxMethods.ContinueWithUnlockSqlScript(""{0}"",""{1}"",""{2}"")";
			ContinueWithUnlockElementsMethodName = @"Norlelia.AjaxMethods.ContinueWithUnlockSqlScripts()";
		}

		protected bool TryLockSqlScript(string packageName, string elementName, out string errorMessage) {
			return LockerManager.TryLockSqlScript(packageName, elementName, out errorMessage);
		}

		protected bool TryLockSqlScripts(IEnumerable<PackageElementInfo> packageElementsInfo, out string errorMessage) {
			return LockerManager.TryLockSqlScripts(packageElementsInfo, out errorMessage);
		}

		protected override bool TryLockElements(IEnumerable<PackageElementInfo> packageElementsInfo, IEnumerable<Guid> elementIds, out string errorMessage) {
			errorMessage = string.Empty;
			// A null or empty list returns false with an empty error message and no database
			// change. The database flag is set only after the source control lock succeeds.
			if (!packageElementsInfo.IsNullOrEmpty() && TryLockElementsInSvnOnly(packageElementsInfo, out errorMessage)) {
				DBLockerManager.SetElementsIsLockedStatus(elementIds, true, PackageStorageObjectType.SqlScript);
				return true;
			}
			return false;
		}

		protected override void UnlockElements(IEnumerable<PackageElementInfo> packageElementsInfo, IEnumerable<Guid> elementIds) {
			// Source control is unlocked before the database flag is cleared.
			LockerManager.UnlockElements(packageElementsInfo, PackageStorageObjectType.SqlScript);
			DBLockerManager.SetElementsIsLockedStatus(elementIds, false, PackageStorageObjectType.SqlScript);
		}

		#endregion

		#region Methods: Public

		internal override bool TryLockElementsInSvnOnly(IEnumerable<PackageElementInfo> packageElementsInfo, out string errorMessage) {
			// Passes TryLockSqlScripts to the base helper as the source control lock step.
			return TryLockElementsInSvnOnly(packageElementsInfo, TryLockSqlScripts, out errorMessage);
		}

		protected internal override bool TryLockElement(string packageName, string elementName, Guid elementId, out string errorMessage) {
			// Passes the database flag update as a callback and TryLockSqlScript as the source
			// control step; the base helper decides their order.
			return TryLockElement(packageName, elementName, elementId, () => DBLockerManager.SetSqlScriptIsLockedStatus(elementId, true)
				, TryLockSqlScript, out errorMessage);
		}

		public override bool ElementExists(string packageName, string elementName) {
			// Existence is checked only through the source control locker manager.
			return LockerManager.SqlScriptExists(packageName, elementName);
		}

		public override void UnlockElement(string packageName, string elementName, Guid elementId) {
			LockerManager.UnlockSqlScript(packageName, elementName);
			DBLockerManager.SetSqlScriptIsLockedStatus(elementId, false);
		}

		#endregion
	}
}
