/*
 * Merges a source package storage into a target storage by first marking what changed and then
 * copying the source packages into the target. Compose stores the options in a field that every
 * helper reads, optionally loads both storages, and can mark target-only packages as deleted. It
 * then walks each source package and matches it to a target package by UId. Source descriptors get
 * Added, Updated or MergeConflict states, and descriptors that exist only in the target are
 * appended to the source package, carrying a Deleted state where one applies. Finally every source
 * package is added to the target storage and the target's resource state is actualized.
 */
namespace Norlelia.Core.Packages
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using Common;
	using global::Common.Logging;

	#endregion

	public class PackageStorageComposer : IPackageStorageComposer
	{

		#region Fields: Private

		/// <summary>
		/// Decides whether an item counts as new, deleted or changed whenever the options do not
		/// force an overwrite.
		/// </summary>
		private readonly IDescriptorComparer _descriptorComparer;
		/// <summary>
		/// Replaced on every Compose call and read by the Should* helpers and the resource logic,
		/// so those helpers depend on Compose having set it first.
		/// </summary>
		private ComposeOptions _composeOptions;
		private readonly ILog _log = LogManager.GetLogger<PackageStorageComposer>();

		#endregion

		#region Constructors: Public

		public PackageStorageComposer(IDescriptorComparer descriptorComparer) {
			ValidateUtilities.CheckArgumentNull(descriptorComparer, "descriptorComparer");
			_descriptorComparer = descriptorComparer;
		}

		#endregion

		#region Methods: Private

		#region Logging

		/// <summary>
		/// CallerMemberName fills in the calling method, so a call from Compose logs "--&gt; "
		/// followed by the runtime type name, a dot and "Compose".
		/// </summary>
		[DebuggerStepThrough]
		private void LogInfoOperationStart([CallerMemberName] string operation = "") {
			_log.InfoFormat("--> {0}.{1}", GetType().Name, operation);
		}

		[DebuggerStepThrough]
		private void LogInfoOperationEnd([CallerMemberName] string operation = "") {
			_log.InfoFormat("<-- {0}.{1}", GetType().Name, operation);
		}

		[DebuggerStepThrough]
		private void LogDebugOperationStart([CallerMemberName] string operation = "") {
			_log.DebugFormat("--> {0}.{1}", GetType().Name, operation);
		}

		[DebuggerStepThrough]
		private void LogDebugOperationEnd([CallerMemberName] string operation = "") {
			_log.DebugFormat("<-- {0}.{1}", GetType().Name, operation);
		}

		#endregion

		#region Compose descriptors

		/// <summary>
		/// Matches errors by Name and Type only, not by UId, against the item errors of the storage
		/// it is given.
		/// </summary>
		private bool GetIsDescriptorErroneous(PackageStorageItemErrors targetStorageItemErrors, Descriptor descriptor) {
			return targetStorageItemErrors.FirstOrDefault(error => error.Descriptor.Name == descriptor.Name &&
				error.Descriptor.Type == descriptor.Type) != null;
		}

		/// <summary>
		/// Handles one descriptor found in the target package. If the whole target package is
		/// deleted, the descriptor is marked Deleted and nothing is copied. Otherwise, when the
		/// source has no such item and the item is not among the source load errors, it is appended
		/// to the source package through addItem so that it reaches the target on merge. It is
		/// marked Deleted only when overwrite is on or the comparer reports it as deleted. The
		/// error check keeps items that failed to load in the source from being treated as removed.
		/// </summary>
		private void SpecifySourcePackageDeletedDescriptor(PackageStorage sourceStorage,
				Package sourcePackage, Package targetPackage, Descriptor targetDescriptor, Func<Descriptor> findItem,
				Action addItem) {
			if (targetPackage.IsDeleted) {
				targetDescriptor.State = PackageStorageObjectState.Deleted;
				return;
			}
			if (findItem() == null &&
					!GetIsDescriptorErroneous(sourceStorage.ItemErrors, targetDescriptor)) {
				if (ShouldItemBeMarkedAsDeleted(targetDescriptor)) {
					UpdateItemState(targetDescriptor, sourcePackage, PackageStorageObjectState.Deleted);
				}
				addItem();
			}
		}

		/// <summary>
		/// Linear scan that returns the first UId match, or null if nothing matches.
		/// </summary>
		private T FindByUId<T>(IEnumerable<T> source, Guid uid) where T : Descriptor {
			return source.FirstOrDefault(item => item.UId == uid);
		}

		/// <summary>
		/// OverwriteTargetStorageChanges forces the mark and the comparer is not consulted.
		/// </summary>
		private bool ShouldItemBeMarkedAsNew(Descriptor descriptor) {
			return _composeOptions.OverwriteTargetStorageChanges || _descriptorComparer.IsItemNew(descriptor);
		}

		private bool ShouldItemBeMarkedAsDeleted(Descriptor descriptor) {
			return _composeOptions.OverwriteTargetStorageChanges || _descriptorComparer.IsItemDeleted(descriptor);
		}

		/// <summary>
		/// Equal ModifiedOnUtc values return false before the overwrite flag is read, so even an
		/// overwrite leaves same-dated items unchanged. Schema callers pass false to skip this date
		/// check.
		/// </summary>
		private bool ShouldItemBeMarkedAsChanged(Descriptor sourceItem, Descriptor targetItem,
				bool checkDescriptorModificationDate = true) {
			if (checkDescriptorModificationDate &&
					DateTime.Compare(sourceItem.ModifiedOnUtc, targetItem.ModifiedOnUtc) == 0) {
				return false;
			}
			return _composeOptions.OverwriteTargetStorageChanges || _descriptorComparer.IsItemChanged(sourceItem, targetItem);
		}

		/// <summary>
		/// Marking any child descriptor also flips its owning package to Updated.
		/// </summary>
		private void UpdateItemState(Descriptor descriptor, Package package, PackageStorageObjectState descriptorState) {
			descriptor.State = descriptorState;
			package.State = PackageStorageObjectState.Updated;
		}

		private void SpecifyDeletedSourcePackages(PackageStorage sourceStorage, PackageStorage targetStorage) {
			LogDebugOperationStart();
			foreach (Package targetPackage in targetStorage.Packages) {
				var sourcePackage = FindByUId(sourceStorage.Packages, targetPackage.UId);
				// Locked target packages are never marked Deleted, even when the source lacks
				// them.
				if ((sourcePackage == null) && !targetPackage.IsLocked) {
					targetPackage.State = PackageStorageObjectState.Deleted;
				}
			}
			LogDebugOperationEnd();
		}

		private void SpecifySourcePackageDeletedSchemas(PackageStorage sourceStorage, Package sourcePackage,
				Package targetPackage) {
			foreach (var targetSchema in targetPackage.Schemas) {
				var schema = targetSchema;
				// Schemas are looked up across the whole source storage rather than only in the
				// source package, so a schema that moved to another source package is not treated
				// as missing.
				SpecifySourcePackageDeletedDescriptor(sourceStorage, sourcePackage, targetPackage, schema,
					() => sourceStorage.FindSchemaByUId(schema.UId),
					() => sourcePackage.AddSchema(schema));
			}
		}

		private void SpecifySourcePackageDeletedReferenceAssemblies(PackageStorage sourceStorage, Package sourcePackage,
				Package targetPackage) {
			foreach (var targetAssembly in targetPackage.ReferenceAssemblies) {
				var assembly = targetAssembly;
				SpecifySourcePackageDeletedDescriptor(sourceStorage, sourcePackage, targetPackage, targetAssembly,
					() => sourcePackage.FindReferenceAssemblyByUId(assembly.UId),
					() => sourcePackage.AddReferenceAssembly(assembly));
			}
		}

		private void SpecifySourcePackageDeletedSqlScripts(PackageStorage sourceStorage, Package sourcePackage,
				Package targetPackage) {
			foreach (var targetSqlScript in targetPackage.SqlScripts) {
				var sqlScript = targetSqlScript;
				SpecifySourcePackageDeletedDescriptor(sourceStorage, sourcePackage, targetPackage, targetSqlScript,
					() => sourcePackage.FindSqlScriptByUId(sqlScript.UId),
					() => sourcePackage.AddSqlScript(sqlScript));
			}
		}

		private void SpecifySourcePackageDeletedPackageData(PackageStorage sourceStorage, Package sourcePackage,
				Package targetPackage) {
			foreach (var targetData in targetPackage.PackageData) {
				var packageSchemaData = targetData;
				SpecifySourcePackageDeletedDescriptor(sourceStorage, sourcePackage, targetPackage, targetData,
					() => sourcePackage.FindPackageSchemaDataByUId(packageSchemaData.UId),
					() => sourcePackage.AddPackageSchemaData(packageSchemaData));
			}
		}

		/// <summary>
		/// Unlike the other deletion passes, this one ignores OverwriteTargetStorageChanges, and a
		/// resource with local changes is copied over without being marked Deleted.
		/// </summary>
		private void SpecifySourcePackageDeletedSchemaResources(Package sourcePackage, Package targetPackage) {
			foreach (var targetResource in targetPackage.SchemaResources) {
				if (targetPackage.IsDeleted) {
					targetResource.State = PackageStorageObjectState.Deleted;
					continue;
				}
				// A resource counts as present if it matches by name, manager and culture, or by
				// name and culture regardless of manager.
				if ((sourcePackage.FindSchemaResourceWithManager(
							targetResource.Name, targetResource.ManagerName, targetResource.CultureName) == null) &&
						(sourcePackage.FindSchemaResourceWithoutManager(
								targetResource.Name, targetResource.CultureName) == null)) {
					if (_descriptorComparer.IsItemDeleted(targetResource) && !targetResource.IsLocalChanged) {
						targetResource.State = PackageStorageObjectState.Deleted;
					}
					sourcePackage.AddSchemaResource(targetResource);
				}
			}
		}

		private void SpecifySourcePackageResourceDescriptorState(PackageResourceDescriptor sourceDescriptor,
			PackageResourceDescriptor targetDescriptor) {
			// Example: the target resource has local changes and overwrite is off, so the result
			// is MergeConflict; with overwrite on, the result is Updated.
			sourceDescriptor.State = targetDescriptor.IsLocalChanged && !_composeOptions.OverwriteTargetStorageChanges ?
				PackageStorageObjectState.MergeConflict :
				PackageStorageObjectState.Updated;
		}

		/// <summary>
		/// Packages whose state is NotChanged or Updated become Updated with
		/// IsPackageDescriptorChanged set when ModifiedOnUtc differs, or when the revision numbers
		/// differ and overwrite is off. Example: overwrite on, revisions 5 and 7, equal dates, so
		/// the package is left as it is. Packages in any other state keep their state and only
		/// record OldName.
		/// </summary>
		private void ApplySourcePackageChanges(Package sourcePackage, Package targetPackage) {
			switch (sourcePackage.State) {
				case PackageStorageObjectState.NotChanged:
				case PackageStorageObjectState.Updated:
							bool isRevisionNumberChanged =
								!Equals(sourcePackage.RepositoryRevisionNumber, targetPackage.RepositoryRevisionNumber);
							bool isModifiedDateChanged =
								DateTime.Compare(sourcePackage.ModifiedOnUtc, targetPackage.ModifiedOnUtc) != 0;
							if ((!_composeOptions.OverwriteTargetStorageChanges && isRevisionNumberChanged) ||
									isModifiedDateChanged) {
								sourcePackage.State = PackageStorageObjectState.Updated;
								sourcePackage.IsPackageDescriptorChanged = true;
								sourcePackage.OldName = targetPackage.Name;
							}
							break;
				default:
							sourcePackage.OldName = targetPackage.Name;
							break;
			}
		}

		private void SpecifySourceStorageChanges(PackageStorage sourceStorage, PackageStorage targetStorage) {
			LogInfoOperationStart();
			foreach (Package sourcePackage in sourceStorage.Packages) {
				var targetPackage = FindByUId(targetStorage.Packages, sourcePackage.UId);
				// A package missing from the target is Added along with all of its contents, and
				// no deletion passes run for it.
				if (targetPackage == null) {
					sourcePackage.State = PackageStorageObjectState.Added;
					ApplyNewSourcePackageSchemaChanges(sourcePackage, targetStorage);
					ApplyNewSourcePackageElementsChanges(sourcePackage.ReferenceAssemblies);
					ApplyNewSourcePackageElementsChanges(sourcePackage.SqlScripts);
					ApplyNewSourcePackageElementsChanges(sourcePackage.PackageData);
					ApplyNewSourcePackageElementsChanges(sourcePackage.CoreResources);
					ApplyNewSourcePackageElementsChanges(sourcePackage.SchemaResources);
					continue;
				}
				// Each apply pass runs before its matching deletion pass, so items appended from
				// the target are not re-examined by that apply pass.
				ApplySourcePackageSchemaChanges(sourcePackage, targetStorage);
				SpecifySourcePackageDeletedSchemas(sourceStorage, sourcePackage, targetPackage);
				ApplySourcePackageReferenceAssembliesChanges(sourcePackage, targetPackage);
				SpecifySourcePackageDeletedReferenceAssemblies(sourceStorage, sourcePackage, targetPackage);
				ApplySourcePackageSqlScriptsChanges(sourcePackage, targetPackage);
				SpecifySourcePackageDeletedSqlScripts(sourceStorage, sourcePackage, targetPackage);
				ApplySourcePackageDataChanges(sourcePackage, targetPackage);
				SpecifySourcePackageDeletedPackageData(sourceStorage, sourcePackage, targetPackage);
				ApplySourcePackageChanges(sourcePackage, targetPackage);
				ApplySourcePackageCoreResourcesChanges(sourcePackage, targetPackage);
				SpecifySourcePackageDeletedCoreResources(sourcePackage, targetPackage);
				ApplySourcePackageSchemaResourcesChanges(sourcePackage, targetPackage);
				SpecifySourcePackageDeletedSchemaResources(sourcePackage, targetPackage);
			}
			LogInfoOperationEnd();
		}

		/// <summary>
		/// A schema of a new package that already exists anywhere in the target storage is treated
		/// as moved. It becomes Updated and remembers its former package's name.
		/// </summary>
		private void ApplyNewSourcePackageSchemaChanges(Package sourcePackage, PackageStorage targetStorage) {
			foreach (SchemaDescriptor descriptor in sourcePackage.Schemas) {
				var schemaDescriptor = targetStorage.FindSchemaByUId(descriptor.UId);
				if (schemaDescriptor == null) {
					descriptor.State = PackageStorageObjectState.Added;
				} else {
					descriptor.State = PackageStorageObjectState.Updated;
					descriptor.PreviousPackageName = schemaDescriptor.Package.Name;
				}
			}
		}

		/// <summary>
		/// Schemas are matched across the whole target storage. A change needs both
		/// IsItemOrContentChanged and the comparer or overwrite; the date check is skipped. Schemas
		/// whose manager is in SkippedSchemaManagerNames keep their state, and their package is not
		/// flagged.
		/// </summary>
		private void ApplySourcePackageSchemaChanges(Package sourcePackage, PackageStorage targetStorage) {
			foreach (var descriptor in sourcePackage.Schemas) {
				var schemaDescriptor = targetStorage.FindSchemaByUId(descriptor.UId);
				if (schemaDescriptor == null) {
					if (ShouldItemBeMarkedAsNew(descriptor)) {
						UpdateItemState(descriptor, sourcePackage, PackageStorageObjectState.Added);
					}
				} else if (_descriptorComparer.IsItemOrContentChanged(descriptor, schemaDescriptor) &&
					ShouldItemBeMarkedAsChanged(descriptor, schemaDescriptor, false)) {
					var skippedManagers = _composeOptions.SkippedSchemaManagerNames;
					if ((skippedManagers != null) && skippedManagers.Contains(descriptor.ManagerName)) {
						continue;
					}
					descriptor.State = PackageStorageObjectState.Updated;
					descriptor.OldName = schemaDescriptor.Name;
					Package targetPackage = schemaDescriptor.Package;
					// PreviousPackageName is set only when the schema now sits in a different
					// package than in the target.
					if (descriptor.Package.UId != targetPackage.UId) {
						descriptor.PreviousPackageName = targetPackage.Name;
					}
					sourcePackage.State = PackageStorageObjectState.Updated;
				}
			}
		}

		private void ApplyNewSourcePackageElementsChanges(IEnumerable<Descriptor> elements) {
			foreach (var element in elements) {
				element.State = PackageStorageObjectState.Added;
			}
		}

		private void ApplySourcePackageResourceDescriptorChanges(PackageResourceDescriptor sourceDescriptor,
			PackageResourceDescriptor targetDescriptor) {
			// With no target counterpart, a resource becomes Added only if the comparer says it is
			// new; the overwrite option plays no part here.
			if (targetDescriptor == null) {
				if (_descriptorComparer.IsItemNew(sourceDescriptor)) {
					sourceDescriptor.State = PackageStorageObjectState.Added;
				}
				return;
			}
			bool isItemChanged = _descriptorComparer.IsItemOrContentChanged(sourceDescriptor, targetDescriptor) &&
				_descriptorComparer.IsItemChanged(sourceDescriptor, targetDescriptor);
			bool isOverwriteTargetChanges = targetDescriptor.IsLocalChanged && _composeOptions.OverwriteTargetStorageChanges;
			// The state is set when the content changed, when target-local changes are being
			// overwritten, or when the source resource has local changes of its own.
			if (isItemChanged || isOverwriteTargetChanges || sourceDescriptor.IsLocalChanged) {
				SpecifySourcePackageResourceDescriptorState(sourceDescriptor, targetDescriptor);
			}
		}

		private void ApplySourcePackageCoreResourcesChanges(Package sourcePackage, Package targetPackage) {
			foreach (CoreResourceDescriptor sourceDescriptor in sourcePackage.CoreResources) {
				CoreResourceDescriptor targetDescriptor =
					targetPackage.FindCoreResource(sourceDescriptor.Name, sourceDescriptor.CultureName);
				ApplySourcePackageResourceDescriptorChanges(sourceDescriptor, targetDescriptor);
			}
		}

		private void SpecifySourcePackageDeletedCoreResources(Package sourcePackage, Package targetPackage) {
			foreach (var targetResource in targetPackage.CoreResources) {
				if (targetPackage.State == PackageStorageObjectState.Deleted) {
					targetResource.State = PackageStorageObjectState.Deleted;
					continue;
				}
				if (sourcePackage.FindCoreResource(targetResource.Name, targetResource.CultureName) == null) {
					if (_descriptorComparer.IsItemDeleted(targetResource) && !targetResource.IsLocalChanged) {
						targetResource.State = PackageStorageObjectState.Deleted;
					}
					sourcePackage.AddCoreResource(targetResource);
				}
			}
		}

		private void ApplySourcePackageSchemaResourcesChanges(Package sourcePackage, Package targetPackage) {
			foreach (SchemaResourceDescriptor sourceDescriptor in sourcePackage.SchemaResources) {
				var targetDescriptor = targetPackage.FindSchemaResource(sourcePackage, sourceDescriptor);
				// When no exact match exists, the lookup falls back to name and culture without a
				// manager. On a hit, the descriptor becomes Updated, the source manager name (if
				// any) is written onto the target descriptor, and the normal comparison is
				// skipped.
				if (targetDescriptor == null) {
					targetDescriptor = targetPackage.FindSchemaResourceWithoutManager(
						sourceDescriptor.Name, sourceDescriptor.CultureName);
					if (targetDescriptor != null) {
						var oldManagerName = sourceDescriptor.ManagerName;
						sourceDescriptor.State = PackageStorageObjectState.Updated;
						if (oldManagerName.IsNotNullOrEmpty()) {
							targetDescriptor.ManagerName = oldManagerName;
						}
						sourceDescriptor.OldName = targetDescriptor.Name;
						continue;
					}
				}
				ApplySourcePackageResourceDescriptorChanges(sourceDescriptor, targetDescriptor);
			}
		}

		private void ApplySourcePackageReferenceAssembliesChanges(Package sourcePackage, Package targetPackage) {
			foreach (AssemblyDescriptor descriptor in sourcePackage.ReferenceAssemblies) {
				var refAssembly = targetPackage.FindReferenceAssemblyByUId(descriptor.UId);
				if (refAssembly == null) {
					if (ShouldItemBeMarkedAsNew(descriptor)) {
						UpdateItemState(descriptor, sourcePackage, PackageStorageObjectState.Added);
					}
				} else if (ShouldItemBeMarkedAsChanged(descriptor, refAssembly)) {
					UpdateItemState(descriptor, sourcePackage, PackageStorageObjectState.Updated);
				}
			}
		}

		/// <summary>
		/// Shared by SQL scripts and package data. It records the target's name as OldName so that
		/// a rename can be traced.
		/// </summary>
		private void ApplySourcePackageElementChanges(Package sourcePackage, Descriptor sourceElement,
				Descriptor targetElement) {
			if (targetElement == null) {
				if (ShouldItemBeMarkedAsNew(sourceElement)) {
					UpdateItemState(sourceElement, sourcePackage, PackageStorageObjectState.Added);
				}
			} else if (ShouldItemBeMarkedAsChanged(sourceElement, targetElement)) {
				UpdateItemState(sourceElement, sourcePackage, PackageStorageObjectState.Updated);
				sourceElement.OldName = targetElement.Name;
			}
		}

		private void ApplySourcePackageSqlScriptsChanges(Package sourcePackage, Package targetPackage) {
			foreach (SqlScriptDescriptor descriptor in sourcePackage.SqlScripts) {
				var script = targetPackage.FindSqlScriptByUId(descriptor.UId);
				ApplySourcePackageElementChanges(sourcePackage, descriptor, script);
			}
			LogInfoOperationEnd();
		}

		private void ApplySourcePackageDataChanges(Package sourcePackage, Package targetPackage) {
			foreach (PackageSchemaDataDescriptor descriptor in sourcePackage.PackageData) {
				var schemaData = targetPackage.FindPackageSchemaDataByUId(descriptor.UId);
				ApplySourcePackageElementChanges(sourcePackage, descriptor, schemaData);
			}
		}

		/// <summary>
		/// Runs only after every state has been computed, so the target receives packages that
		/// carry those states and the target-only descriptors appended earlier.
		/// </summary>
		private void ApplySourceStorageChanges(PackageStorage sourceStorage, PackageStorage targetStorage) {
			foreach (Package sourcePackage in sourceStorage.Packages) {
				targetStorage.Add(sourcePackage, true);
			}
		}

		#endregion

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Throws on any null argument before touching state. The steps run in order: load, mark
		/// missing packages, compute states, merge, and actualize resources.
		/// </summary>
		internal virtual void Compose(PackageStorage sourceStorage, PackageStorage targetStorage,
				ComposeOptions composeOptions) {
			LogInfoOperationStart();
			ValidateUtilities.CheckArgumentNull(sourceStorage, "sourceStorage");
			ValidateUtilities.CheckArgumentNull(targetStorage, "targetStorage");
			ValidateUtilities.CheckArgumentNull(composeOptions, "composeOptions");
			_composeOptions = composeOptions;
			// Loading happens before any comparison because the helpers read the storages' package
			// collections.
			if (_composeOptions.LoadBeforeCompose) {
				sourceStorage.Load();
				targetStorage.Load();
			}
			// Without this option, target packages absent from the source keep their state.
			if (_composeOptions.MarkMissingPackagesAsDeleted) {
				SpecifyDeletedSourcePackages(sourceStorage, targetStorage);
			}
			SpecifySourceStorageChanges(sourceStorage, targetStorage);
			ApplySourceStorageChanges(sourceStorage, targetStorage);
			targetStorage.ActualizePackageResourcesState();
			LogInfoOperationEnd();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Convenience overload that never overwrites target changes. MarkMissingPackagesAsDeleted
		/// is not set here, so it keeps its ComposeOptions default.
		/// </summary>
		public void Compose(PackageStorage sourceStorage, PackageStorage targetStorage, bool loadBeforeCompose = true) {
			ComposeOptions options = new ComposeOptions {
				LoadBeforeCompose = loadBeforeCompose,
				OverwriteTargetStorageChanges = false
			};
			Compose(sourceStorage, targetStorage, options);
		}

		#endregion

	}
}
