/*
 * Four explicit codes, 0 to 3, mark an item's change state; NotModified is zero, so it is the
 * default value.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{

	#region Enum ModificationStatus

	public enum ModificationStatus
	{
		NotModified = 0,
		Removed = 1,
		New = 2,
		Updated = 3
	}

	#endregion

}
