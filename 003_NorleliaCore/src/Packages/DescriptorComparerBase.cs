/*
 * Shared base for descriptor comparers: subclasses decide content changes, while the new, changed
 * and deleted checks here look only at the IsLocked and IsModifiedByUser flags of the descriptors.
 */
namespace Norlelia.Core.Packages
{
	using Norlelia.Common;

	internal abstract class DescriptorComparerBase : IDescriptorComparer
	{
		public abstract bool IsItemOrContentChanged(Descriptor sourceItem, Descriptor targetItem);

		public bool IsItemNew(Descriptor sourceItem) {
			ValidateUtilities.CheckArgumentNull(sourceItem, "sourceItem");
			bool sourceItemIsLocked = sourceItem.IsLocked;
			bool sourceItemIsModifiedByUser = sourceItem.IsModifiedByUser;
			// True when both flags match, meaning locked and modified, or neither.
			return (sourceItemIsLocked && sourceItemIsModifiedByUser) || (!sourceItemIsLocked && !sourceItemIsModifiedByUser);
		}


		public bool IsItemChanged(Descriptor sourceItem, Descriptor targetItem) {
			ValidateUtilities.CheckArgumentNull(sourceItem, "sourceItem");
			ValidateUtilities.CheckArgumentNull(targetItem, "targetItem");
			bool sourceItemIsChanged = !sourceItem.IsLocked && sourceItem.IsModifiedByUser;
			bool targetItemIsLocked = targetItem.IsLocked && targetItem.IsModifiedByUser;
			// False if the source is unlocked but user-modified, or the target is both locked and
			// user-modified.
			return !sourceItemIsChanged && !targetItemIsLocked;
		}

		public bool IsItemDeleted(Descriptor targetItem) {
			ValidateUtilities.CheckArgumentNull(targetItem, "targetItem");
			return !(targetItem.IsLocked && targetItem.IsModifiedByUser);
		}
	}
}
