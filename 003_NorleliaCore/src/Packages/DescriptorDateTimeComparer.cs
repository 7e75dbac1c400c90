/*
 * Treats a descriptor as changed whenever source and target UTC modification times differ,
 * ignoring checksums entirely.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using Norlelia.Common;

	internal sealed class DescriptorDateTimeComparer : DescriptorComparerBase
	{
		public override bool IsItemOrContentChanged(Descriptor sourceItem, Descriptor targetItem) {
			ValidateUtilities.CheckArgumentNull(sourceItem, "sourceItem");
			ValidateUtilities.CheckArgumentNull(targetItem, "targetItem");
			return !DateTime.Equals(targetItem.ModifiedOnUtc, sourceItem.ModifiedOnUtc);
		}
	}
}
