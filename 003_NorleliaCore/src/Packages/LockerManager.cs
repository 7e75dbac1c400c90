/*
 * Locks, unlocks and queries version-control state for packages and their elements (schemas, SQL
 * scripts, schema data, assemblies) inside a local directory of package copies. Each public call
 * turns a package and element name into a local path under that directory. It then asks the source
 * control manager whether the path is under version control, and only then prepares lock paths,
 * locks, unlocks or checks for locks held by others. Paths not under version control count as
 * locked successfully and are skipped on unlock. A SourceControlLockException becomes a false
 * result with a message plus a LockError event.
 */
namespace Norlelia.Core.Packages {

	using System;
	using System.Collections.ObjectModel;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using Norlelia.Common;

	/// <summary>
	/// Управляет блокировкой элементов пакетов.
	/// </summary>
	public class LockerManager : ILockerManager {

		#region Constructors: Public

		/// <summary>
		/// Инициализирует экземпляр класса <see cref="LockerManager"/>.
		/// </summary>
		/// <param name="sourceControlManager">Менеджер инструментов системы контроля версиями.</param>
		/// <param name="packageCopyPath">Путь к директории пакетов.</param>
		public LockerManager(ISourceControlManager sourceControlManager, string packageCopyPath) {
			ValidateUtilities.CheckArgumentNull(sourceControlManager, "sourceControlManager");
			ValidateUtilities.CheckArgumentNullOrEmpty(packageCopyPath, "packageCopyPath");
			_sourceControlManager = sourceControlManager;
			_packageCopyPath = packageCopyPath;
		}

		#endregion

		#region Events: Public

		/// <summary>
		/// Событие для обработки ошибки блокировки элемента пакета в системе контроля версиями.
		/// </summary>
		public event EventHandler<SourceControlLockErrorEventArgs> LockError;

		#endregion
		#region Delegates: Private

		/// <summary>
		/// Maps a package name and an element name to a path relative to the package copy
		/// directory; the static helpers of SourceControlPathUtilities are passed in, one per
		/// element kind.
		/// </summary>
		private delegate string GetItemVirtualPath(string packageName, string elementName);

		#endregion

		#region Fields: Private

		/// <summary>
		/// Root of the local package copies: a package path is this combined with the package name,
		/// an element path is this combined with a virtual path.
		/// </summary>
		private readonly string _packageCopyPath;
		private readonly ISourceControlManager _sourceControlManager;

		#endregion

		#region Methods: Private

		/// <summary>
		/// With no subscribers nothing happens; callers still learn of the failure through the
		/// returned false and message.
		/// </summary>
		private void OnLockError(string itemName, string errorMessage, string lockedByName = null) {
			if (LockError == null) {
				return;
			}
			var eventArgs = new SourceControlLockErrorEventArgs(itemName, errorMessage, lockedByName);
			LockError(this, eventArgs);
		}

		/// <summary>
		/// Returns true without locking when the item is not under version control, since there is
		/// nothing to lock. A false from Lock gives a localized message naming the item, while a
		/// SourceControlLockException from the manager propagates to the caller.
		/// </summary>
		private bool InternalTryLock(string itemName, string rootLocalPath, string itemLocalPath, out string message) {
			message = null;
			if (!GetPathExistsInVersionControlSystem(itemLocalPath)) {
				return true;
			}
			var preparedLocalFilePaths = _sourceControlManager.GetLocalFilePathsForLock(rootLocalPath, itemLocalPath, itemName);
			if (!_sourceControlManager.Lock(preparedLocalFilePaths)) {
				message = string.Format(new LocalizableString("Norlelia.Core", "SvnLockMessage.ItemIsNotLocked"),
					itemName);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Locks all prepared paths in one call; on failure the message is built from every
		/// collected element name, including names skipped earlier as not under version control.
		/// </summary>
		private bool InternalTryLock(IEnumerable<string> itemNames, ICollection<string> preparedLocalFilePaths, out string message) {
			message = null;
			if (!_sourceControlManager.Lock(preparedLocalFilePaths)) {
				message = string.Format(new LocalizableString("Norlelia.Core", "SvnLockMessage.ItemsIsNotLocked"),
					itemNames.Concat(", ", "\"{0}\""));
				return false;
			}
			return true;
		}

		/// <summary>
		/// The root is the package directory and the item path comes from the delegate. A
		/// SourceControlLockException, which can carry the lock owner's user name, turns into a
		/// false result with its message and a LockError event.
		/// </summary>
		private bool TryLockPackageElement(string packageName, string elementName, GetItemVirtualPath getItemVirtualPath,
				out string message) {
			string packagesSourcesPath = Path.Combine(_packageCopyPath, packageName);
			string itemPath = Path.Combine(_packageCopyPath, getItemVirtualPath(packageName, elementName));
			try {
				return InternalTryLock(elementName, packagesSourcesPath, itemPath, out message);
			} catch (SourceControlLockException e) {
				message = e.Message;
				OnLockError(e.ItemName, message, e.UserName);
				return false;
			}
		}

		/// <summary>
		/// Works in two phases. First it gathers lock paths for every element, collecting each
		/// SourceControlLockException instead of stopping. Then it locks only if no element failed,
		/// so one failing element prevents locking any of the others.
		/// </summary>
		private bool TryLockPackageElements(IEnumerable<PackageElementInfo> packageElementsInfo,
				GetItemVirtualPath getItemVirtualPath, out string message) {
			var packagesSourcesBuilder = new StringBuilder();
			var elementNames = new Collection<string>();
			var preparedLocalFilePaths = new Collection<string>();
			foreach (var elementInfo in packageElementsInfo) {
				string elementName = elementInfo.ElementName;
				string packageName = elementInfo.PackageName;
				// Names are added before the version-control check, so the final lock message also
				// lists elements that had nothing to lock.
				elementNames.Add(elementName);		
				var packageSourcePath = Path.Combine(_packageCopyPath, packageName);
				var itemPath = Path.Combine(_packageCopyPath, getItemVirtualPath(packageName, elementName));
				try {
					// The existence check sits inside the try, so a SourceControlLockException
					// raised there is collected like one from path preparation.
					if (!GetPathExistsInVersionControlSystem(itemPath)) {
						continue;
					}
					// The manager expands the element into the concrete local files to lock, given
					// the package root, the item path and the element name.
					var elementPreparedFilePaths = _sourceControlManager.GetLocalFilePathsForLock(packageSourcePath, itemPath,
						elementName);
					preparedLocalFilePaths.AddRange(elementPreparedFilePaths);
				} catch (SourceControlLockException e) {
					packagesSourcesBuilder.AppendLine(e.Message);
					OnLockError(e.ItemName, e.Message, e.UserName);
				}
			}
			// AppendLine leaves a trailing newline after each error; removing the last one turns
			// two errors "A", newline, "B", newline into "A", newline, "B".
			message = packagesSourcesBuilder.ToString();
			if (!string.IsNullOrEmpty(message)) {
				message = message.ReplaceLastInstanceOf(Environment.NewLine, string.Empty);
				return false;
			}

			// With nothing under version control there is nothing to lock: the result is true and
			// message is the empty string, not null.
			if (preparedLocalFilePaths.Count == 0) {
				return true;
			}
			return InternalTryLock(elementNames, preparedLocalFilePaths, out message);
		}

		/// <summary>
		/// Only an illegal-URL or item-not-found failure of ValidateAccessibility counts as
		/// absence; any other exception from it reaches the caller.
		/// </summary>
		private bool GetPathExistsInVersionControlSystem(string localPath) {
			bool isExist = true;
			try {
				_sourceControlManager.ValidateAccessibility(localPath);
			} catch (SourceControlOperationIllegalUrlException) {
				isExist = false;
			} catch (ItemNotFoundException) {
				isExist = false;
			}
			return isExist;
		}

		/// <summary>
		/// Unlocks only files held by the current user, so locks held by others stay in place; an
		/// untracked path does nothing.
		/// </summary>
		private void InternalUnlockPackageElement(string itemPath) {
			if (!GetPathExistsInVersionControlSystem(itemPath)) {
				return;
			}
			var localFilePaths = _sourceControlManager.GetLocalFilePathsLockedByCurrentUser(itemPath);
			if (!localFilePaths.IsNullOrEmpty()) {
				_sourceControlManager.Unlock(localFilePaths);
			}
		}

		/// <summary>
		/// Gathers the current user's locked files across all elements and unlocks them in a single
		/// call, skipping the call when none were found.
		/// </summary>
		private void UnlockPackageElements(IEnumerable<PackageElementInfo> packageElementsInfo, GetItemVirtualPath getItemVirtualPath) {
			var localFilePaths = new Collection<string>();
			foreach (PackageElementInfo elementInfo in packageElementsInfo) {
				string packageName = elementInfo.PackageName;
				string elementName = elementInfo.ElementName;
				string itemPath = Path.Combine(_packageCopyPath, getItemVirtualPath(packageName, elementName));
				if (!GetPathExistsInVersionControlSystem(itemPath)) {
					continue;
				}
				localFilePaths.AddRange(_sourceControlManager.GetLocalFilePathsLockedByCurrentUser(itemPath));
			}
			if (!localFilePaths.IsNullOrEmpty()) {
				_sourceControlManager.Unlock(localFilePaths);
			}
		}

		/// <summary>
		/// Supports only schemas, assemblies, SQL scripts and script files, the last mapped to the
		/// schema data path; any other type throws UnsupportedTypeException.
		/// </summary>
		private string GetPackageElementVirtualPath(PackageElementInfo packageElementInfo) {
			string packageName = packageElementInfo.PackageName;
			string elementName = packageElementInfo.ElementName;
			PackageStorageObjectType elementType = packageElementInfo.Type;
			switch (elementType) {
				case PackageStorageObjectType.Schema:
					return SourceControlPathUtilities.GetSchemaVirtualPath(packageName, elementName);
				case PackageStorageObjectType.Assembly:
					return SourceControlPathUtilities.GetAssemblyVirtualPath(packageName, elementName);
				case PackageStorageObjectType.SqlScript:
					return SourceControlPathUtilities.GetSqlScriptVirtualPath(packageName, elementName);
				case PackageStorageObjectType.ScriptFile:
					return SourceControlPathUtilities.GetSchemaDataVirtualPath(packageName, elementName);
			}
			throw new UnsupportedTypeException(elementType.ToString());
		}

		/// <summary>
		/// Uses the same two-phase scheme as TryLockPackageElements, but picks the path builder per
		/// element from its type, so one batch can mix types. An unsupported type throws out of the
		/// loop instead of being collected.
		/// </summary>
		private bool TryLockAllTypesPackageElements(IEnumerable<PackageElementInfo> packageElementsInfo, out string message) {
			var packagesSourcesBuilder = new StringBuilder();
			var elementNames = new Collection<string>();
			var preparedLocalFilePaths = new Collection<string>();
			foreach (PackageElementInfo elementInfo in packageElementsInfo) {
				string elementName = elementInfo.ElementName;
				elementNames.Add(elementName);
				string packageSourcePath = Path.Combine(_packageCopyPath, elementInfo.PackageName);
				var itemPath = Path.Combine(_packageCopyPath, GetPackageElementVirtualPath(elementInfo));
				// Presence is decided here by CheckDirectoryExists on the local item path, not by
				// the version-control query used elsewhere, and this check runs outside the try.
				if (!CheckDirectoryExists(itemPath)) {
					continue;
				}
				try {
					var elementPreparedFilePaths = _sourceControlManager.GetLocalFilePathsForLock(packageSourcePath, itemPath,
						elementName);
					preparedLocalFilePaths.AddRange(elementPreparedFilePaths);
				} catch (SourceControlLockException e) {
					packagesSourcesBuilder.AppendLine(e.Message);
					OnLockError(e.ItemName, e.Message, e.UserName);
				}
			}
			message = packagesSourcesBuilder.ToString();
			if (!string.IsNullOrEmpty(message)) {
				message = message.ReplaceLastInstanceOf(Environment.NewLine, string.Empty);
				return false;
			}

			if (preparedLocalFilePaths.Count == 0) {
				return true;
			}
			return InternalTryLock(elementNames, preparedLocalFilePaths, out message);
		}

		/// <summary>
		/// Virtual, so a derived class can change how element presence is decided for the
		/// mixed-type batch lock.
		/// </summary>
		protected virtual bool CheckDirectoryExists(string path) {
			return Directory.Exists(path);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// The package directory serves as both root and item path, so lock paths are prepared for
		/// the package folder as a whole.
		/// </summary>
		public bool TryLockPackage(string packageName, out string message) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageName, "packageName");
			string packagesSourcesPath = Path.Combine(_packageCopyPath, packageName);
			try {
				return InternalTryLock(packageName, packagesSourcesPath, packagesSourcesPath, out message);
			} catch (SourceControlLockException e) {
				message = e.Message;
				OnLockError(e.ItemName, message, e.UserName);
				return false;
			}
		}

		/// <summary>
		/// Reflects version control rather than the local disk: an illegal URL or a missing item
		/// gives false.
		/// </summary>
		public bool ExistsPackage(string packageName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageName, "packageName");
			string packageSourcesPath = Path.Combine(_packageCopyPath, packageName);
			return GetPathExistsInVersionControlSystem(packageSourcesPath);
		}

		/// <summary>
		/// Releases only the current user's locks under the package directory.
		/// </summary>
		public void UnlockPackage(string packageName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageName, "packageName");
			string packagesSourcesPath = Path.Combine(_packageCopyPath, packageName);
			InternalUnlockPackageElement(packagesSourcesPath);
		}

		/// <summary>
		/// The schema, SQL script, schema data and assembly methods below differ only in the
		/// virtual path helper they use; each first validates both names as non-null and non-empty.
		/// </summary>
		public bool TryLockSchema(string packageName, string schemaName, out string message) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageName, "packageName");
			ValidateUtilities.CheckArgumentNullOrEmpty(schemaName, "schemaName");
			return TryLockPackageElement(packageName, schemaName, SourceControlPathUtilities.GetSchemaVirtualPath, out message);
		}

		/// <summary>
		/// Typed batch methods reject a null or empty collection before any work, then apply the
		/// two-phase lock with one path helper for every element.
		/// </summary>
		public bool TryLockSchemas(IEnumerable<PackageElementInfo> packageSchemaNames, out string message) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageSchemaNames, "packageSchemaNames");
			return TryLockPackageElements(packageSchemaNames, SourceControlPathUtilities.GetSchemaVirtualPath, out message);
		}

		public bool ExistsSchema(string packageName, string schemaName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageName, "packageName");
			ValidateUtilities.CheckArgumentNullOrEmpty(schemaName, "schemaName");
			string virtualSchemaPath = SourceControlPathUtilities.GetSchemaVirtualPath(packageName, schemaName);
			string schemaPath = Path.Combine(_packageCopyPath, virtualSchemaPath);
			return GetPathExistsInVersionControlSystem(schemaPath);
		}

		/// <summary>
		/// An untracked schema is left alone; otherwise only the current user's locks on its path
		/// are released.
		/// </summary>
		public void UnlockSchema(string packageName, string schemaName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageName, "packageName");
			ValidateUtilities.CheckArgumentNullOrEmpty(schemaName, "schemaName");
			string virtualSchemaPath = SourceControlPathUtilities.GetSchemaVirtualPath(packageName, schemaName);
			string schemaPath = Path.Combine(_packageCopyPath, virtualSchemaPath);
			InternalUnlockPackageElement(schemaPath);
		}

		public bool TryLockSqlScript(string packageName, string sqlScriptName, out string message) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageName, "packageName");
			ValidateUtilities.CheckArgumentNullOrEmpty(sqlScriptName, "sqlScriptName");
			return TryLockPackageElement(packageName, sqlScriptName, SourceControlPathUtilities.GetSqlScriptVirtualPath, out message);
		}

		public bool TryLockSqlScripts(IEnumerable<PackageElementInfo> packageSqlScriptNames, out string message) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageSqlScriptNames, "packageSqlScriptNames");
			return TryLockPackageElements(packageSqlScriptNames, SourceControlPathUtilities.GetSqlScriptVirtualPath, out message);
		}

		public bool SqlScriptExists(string packageName, string sqlScriptName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageName, "packageName");
			ValidateUtilities.CheckArgumentNullOrEmpty(sqlScriptName, "sqlScriptName");
			string virtualSqlScriptsPath = SourceControlPathUtilities.GetSqlScriptVirtualPath(packageName, sqlScriptName);
			string sqlScriptPath = Path.Combine(_packageCopyPath, virtualSqlScriptsPath);
			return GetPathExistsInVersionControlSystem(sqlScriptPath);
		}

		public void UnlockSqlScript(string packageName, string sqlScriptName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageName, "packageName");
			ValidateUtilities.CheckArgumentNullOrEmpty(sqlScriptName, "sqlScriptName");
			string virtualSqlScriptsPath = SourceControlPathUtilities.GetSqlScriptVirtualPath(packageName, sqlScriptName);
			string sqlScriptPath = Path.Combine(_packageCopyPath, virtualSqlScriptsPath);
			InternalUnlockPackageElement(sqlScriptPath);
		}

		public bool TryLockSchemaData(string packageName, string schemaDataName, out string message) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageName, "packageName");
			ValidateUtilities.CheckArgumentNullOrEmpty(schemaDataName, "schemaDataName");
			return TryLockPackageElement(packageName, schemaDataName, SourceControlPathUtilities.GetSchemaDataVirtualPath,
				out message);
		}

		/// <summary>
		/// Schema data uses GetSchemaDataVirtualPath, the same helper that ScriptFile elements map
		/// to in the mixed-type lock.
		/// </summary>
		public bool TryLockSchemaDatas(IEnumerable<PackageElementInfo> packageSchemaDataNames, out string message) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageSchemaDataNames, "packageSchemaDataNames");
			return TryLockPackageElements(packageSchemaDataNames, SourceControlPathUtilities.GetSchemaDataVirtualPath, out message);
		}

		public bool SchemaDataExists(string packageName, string schemaDataName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageName, "packageName");
			ValidateUtilities.CheckArgumentNullOrEmpty(schemaDataName, "schemaDataName");
			string virtualSchemaDataPath = SourceControlPathUtilities.GetSchemaDataVirtualPath(packageName, schemaDataName);
			string schemaDataPath = Path.Combine(_packageCopyPath, virtualSchemaDataPath);
			return GetPathExistsInVersionControlSystem(schemaDataPath);
		}

		public void UnlockSchemaData(string packageName, string schemaDataName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageName, "packageName");
			ValidateUtilities.CheckArgumentNullOrEmpty(schemaDataName, "schemaDataName");
			string virtualSchemaDataPath = SourceControlPathUtilities.GetSchemaDataVirtualPath(packageName, schemaDataName);
			string schemaDataPath = Path.Combine(_packageCopyPath, virtualSchemaDataPath);
			InternalUnlockPackageElement(schemaDataPath);
		}

		public bool TryLockAssembly(string packageName, string assemblyName, out string message) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageName, "packageName");
			ValidateUtilities.CheckArgumentNullOrEmpty(assemblyName, "assemblyName");
			return TryLockPackageElement(packageName, assemblyName, SourceControlPathUtilities.GetAssemblyVirtualPath, out message);
		}

		public bool TryLockAssemblies(IEnumerable<PackageElementInfo> packageAssemblyNames, out string message) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageAssemblyNames, "packageAssemblyNames");
			return TryLockPackageElements(packageAssemblyNames, SourceControlPathUtilities.GetAssemblyVirtualPath, out message);
		}

		public bool AssemblyExists(string packageName, string assemblyName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageName, "packageName");
			ValidateUtilities.CheckArgumentNullOrEmpty(assemblyName, "assemblyName");
			string virtualAssemblyPath = SourceControlPathUtilities.GetAssemblyVirtualPath(packageName, assemblyName);
			string assemblyPath = Path.Combine(_packageCopyPath, virtualAssemblyPath);
			return GetPathExistsInVersionControlSystem(assemblyPath);
		}

		public void UnlockAssembly(string packageName, string assemblyName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageName, "packageName");
			ValidateUtilities.CheckArgumentNullOrEmpty(assemblyName, "assemblyName");
			string virtualAssemblyPath = SourceControlPathUtilities.GetAssemblyVirtualPath(packageName, assemblyName);
			string assemblyPath = Path.Combine(_packageCopyPath, virtualAssemblyPath);
			InternalUnlockPackageElement(assemblyPath);
		}

		/// <summary>
		/// Unlocks a batch of one element type; the type must be one of the four with a path
		/// helper, otherwise UnsupportedTypeException is thrown.
		/// </summary>
		public void UnlockElements(IEnumerable<PackageElementInfo> packageElementsInfo, PackageStorageObjectType elementsType) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageElementsInfo, "packageElementsInfo");
			switch (elementsType) {
				case PackageStorageObjectType.Schema :
					UnlockPackageElements(packageElementsInfo, SourceControlPathUtilities.GetSchemaVirtualPath);
					break;
					case PackageStorageObjectType.Assembly:
					UnlockPackageElements(packageElementsInfo, SourceControlPathUtilities.GetAssemblyVirtualPath);
					break;
				case PackageStorageObjectType.SqlScript:
					UnlockPackageElements(packageElementsInfo, SourceControlPathUtilities.GetSqlScriptVirtualPath);
					break;
				case PackageStorageObjectType.ScriptFile:
					UnlockPackageElements(packageElementsInfo, SourceControlPathUtilities.GetSchemaDataVirtualPath);
					break;
				default:
					throw new UnsupportedTypeException(elementsType.ToString());
			}
		}

		/// <summary>
		/// Builds the file path with GetPackageElementPath from the copy directory rather than with
		/// a virtual path helper; an element not under version control reports no foreign lock.
		/// </summary>
		public bool GetIsPackageElementHasForeignLock(string packageName, string elementName, 
				PackageStorageObjectType elementType) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageName, "packageName");
			ValidateUtilities.CheckArgumentNullOrEmpty(elementName, "elementName");
			string filePath = SourceControlPathUtilities.GetPackageElementPath(_packageCopyPath, packageName, elementName,
				elementType);
			if (!GetPathExistsInVersionControlSystem(filePath)) {
				return false;
			}
			return _sourceControlManager.GetIsPackageElementHasForeignLock(filePath);
		}

		/// <summary>
		/// Judges a package's foreign lock by its descriptor file alone; if that file is untracked,
		/// the answer is false.
		/// </summary>
		public bool GetIsPackageHasForeignLock(string packageName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(packageName, "packageName");
			string packageDescriptorFilePath = SourceControlPathUtilities.GetPackageDescriptorPath(_packageCopyPath, packageName);
			if (!GetPathExistsInVersionControlSystem(packageDescriptorFilePath)) {
				return false;
			}
			return _sourceControlManager.GetIsLockedByOtherUser(packageDescriptorFilePath);
		}

		/// <summary>
		/// Unlike the typed batch methods, this rejects only null, so an empty collection returns
		/// true with an empty message; element types may be mixed.
		/// </summary>
		public bool TryLockPackageElements(IEnumerable<PackageElementInfo> packageElementsInfo, out string message) {
			ValidateUtilities.CheckArgumentNull(packageElementsInfo, "packageElementsInfo");
			return TryLockAllTypesPackageElements(packageElementsInfo, out message);
		}
		#endregion

	}

}
