/*
 * Function kinds numbered implicitly from 0; None is the zero default.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	public enum FunctionType
	{
		None,
		Macros,
		Aggregation,
		DatePart,
		Length,
		Window,
		DateAdd,
		DateDiff
	}
}
