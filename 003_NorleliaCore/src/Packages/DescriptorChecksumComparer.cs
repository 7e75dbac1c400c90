/*
 * Decides whether a descriptor's item or content changed by comparing checksums
 * case-insensitively, and falls back to modification times only when both checksums are empty.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using Norlelia.Common;

	internal sealed class DescriptorChecksumComparer : DescriptorComparerBase
	{
		public override bool IsItemOrContentChanged(Descriptor sourceItem, Descriptor targetItem) {
			ValidateUtilities.CheckArgumentNull(sourceItem, "sourceItem");
			ValidateUtilities.CheckArgumentNull(targetItem, "targetItem");
			string sourceChecksum = sourceItem.Checksum;
			string targetChecksum = targetItem.Checksum;
			// With neither checksum present, differing UTC modification times mean changed.
			if (StringUtilities.IsNullOrEmpty(sourceChecksum) && StringUtilities.IsNullOrEmpty(targetChecksum)) {
				return !DateTime.Equals(targetItem.ModifiedOnUtc, sourceItem.ModifiedOnUtc);
			}
			return !StringUtilities.EqualsIgnoreCase(sourceChecksum, targetChecksum);
		}
	}
}
