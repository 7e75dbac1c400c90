/*
 * Locks and unlocks package schemas both in the source control working copy through LockerManager
 * and in the workspace database through DBLockerManager, which keeps each schema's locked flag.
 * Each database update is tagged with the Schema object type. For a batch, the database is marked
 * only when the source control lock succeeds. The constructors can build default managers from the
 * user connection, and they set the client method names that continue an unlock.
 */
namespace Norlelia.Core.Packages {
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core;

	#endregion

	#region Class: SchemaLocker

	/// <summary>
	/// Locks schemas of packages in source control and in the workspace database.
	/// </summary>
	internal class SchemaLocker : PackageElementLocker {

		#region Constructors: Public

		public SchemaLocker(UserConnection userConnection, bool useAppSettings,
				ILockerManager lockerManager, IDBLockerManager dbLockerManager)
				: base(userConnection, useAppSettings, lockerManager, dbLockerManager) {
			// The sealed override can be called safely from the constructor, because no subclass
			// can override it again; it sets both continuation names once, before the locker is
			// used.
			GenerateUnlockElementsMethodNames();
		}

		/// <summary>
		/// Without explicit managers, the source control locker comes from SourceControlUtilities
		/// and WorkspaceUtilities serves the current workspace's database flags.
		/// </summary>
		public SchemaLocker(UserConnection userConnection, bool useAppSettings)
				: this(userConnection, useAppSettings, SourceControlUtilities.CreateLockerManager(userConnection),
					new WorkspaceUtilities(userConnection.AppConnection, userConnection.Workspace.Id)) { }

		public SchemaLocker(UserConnection userConnection)
				: this(userConnection, true) { }

		#endregion

		#region Methods: Protected

		protected sealed override void GenerateUnlockElementsMethodNames() {
			ContinueWithUnlockElementMethodName =
				@"Norlelia.AjaxMethods.ContinueWithUnlockSchema(""{0}"",""{1}"",""{2}"")";
			ContinueWithUnlockElementsMethodName = @"Norlelia.AjaxMethods.ContinueWithUnlockSchemas()";
		}

		protected override bool TryLockElements(IEnumerable<PackageElementInfo> packageElementsInfo,
				IEnumerable<Guid> elementIds, out string errorMessage) {
			errorMessage = string.Empty;
			// The database flags are set only after a successful source control lock, so a refusal
			// leaves the database unchanged. For a null or empty list, the method returns false
			// with an empty message and makes no calls.
			if (!packageElementsInfo.IsNullOrEmpty() && TryLockElementsInSvnOnly(packageElementsInfo, out errorMessage)) {
				DBLockerManager.SetElementsIsLockedStatus(elementIds, true, PackageStorageObjectType.Schema);
				return true;
			}
			return false;
		}

		protected override void UnlockElements(IEnumerable<PackageElementInfo> packageElementsInfo,
				IEnumerable<Guid> elementIds) {
			// The order is source control first, then database. A throw from the first call skips
			// the second, so the schemas stay flagged as locked.
			LockerManager.UnlockElements(packageElementsInfo, PackageStorageObjectType.Schema);
			DBLockerManager.SetElementsIsLockedStatus(elementIds, false, PackageStorageObjectType.Schema);
		}

		#endregion

		#region Methods: Internal

		internal override bool TryLockElementsInSvnOnly(IEnumerable<PackageElementInfo> packageElementsInfo,
				out string errorMessage) {
			return TryLockElementsInSvnOnly(packageElementsInfo, LockerManager.TryLockSchemas, out errorMessage);
		}

		protected internal override bool TryLockElement(string packageName, string elementName, Guid elementId,
				out string errorMessage) {
			// The base helper receives both the lambda that flags this schema as locked and the
			// source control single-schema lock; when the lambda runs is left to that helper.
			return TryLockElement(packageName, elementName, elementId,
				() => DBLockerManager.SetSchemaIsLockedStatus(elementId, true), LockerManager.TryLockSchema, out errorMessage);
		}

		#endregion

		#region Methods: Public

		public override bool ElementExists(string packageName, string elementName) {
			return LockerManager.ExistsSchema(packageName, elementName);
		}

		public override void UnlockElement(string packageName, string elementName, Guid elementId) {
			LockerManager.UnlockSchema(packageName, elementName);
			// This flag is cleared only if UnlockSchema above does not throw.
			DBLockerManager.SetSchemaIsLockedStatus(elementId, false);
		}

		#endregion

	}

	#endregion
}
