/*
 * Compares source and target descriptors to tell whether an item is new, changed, deleted, or
 * changed in the item or its content.
 */
using Norlelia.Common;
using Norlelia.Core.Factories;
using Norlelia.Core.Metadata;
namespace Norlelia.Core.Packages
{
	public interface IDescriptorComparer
	{
		bool IsItemNew(Descriptor sourceItem);
		bool IsItemChanged(Descriptor sourceItem, Descriptor targetItem);
		bool IsItemDeleted(Descriptor targetItem);
		bool IsItemOrContentChanged(Descriptor sourceItem, Descriptor targetItem);
	}
}
