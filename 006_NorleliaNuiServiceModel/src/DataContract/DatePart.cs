/*
 * Date parts numbered implicitly from 0; None is the zero default.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	public enum DatePart
	{
		None,
		Day,
		Week,
		Month,
		Year,
		Weekday,
		Hour,
		HourMinute
	}
}
