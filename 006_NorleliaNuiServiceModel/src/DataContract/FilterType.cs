/*
 * Filter kinds with fixed numbers 0 to 6; None is the zero default.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	public enum FilterType
	{
		None = 0,
		CompareFilter = 1,
		IsNullFilter = 2,
		Between = 3,
		InFilter = 4,
		Exists = 5,
		FilterGroup = 6
	}
}
