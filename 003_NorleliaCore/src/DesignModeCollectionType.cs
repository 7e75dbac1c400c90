/*
 * Plain enum numbered by position: None is 0, SimilarItemType 1, MixedItemType 2.
 */
namespace Norlelia.Core
{
	public enum DesignModeCollectionType
	{
		None,
		SimilarItemType,
		MixedItemType
	}
}
